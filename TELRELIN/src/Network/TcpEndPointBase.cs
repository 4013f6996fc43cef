/*
 * Wraps a TcpClient in a state machine that the owner advances by calling Think repeatedly.
 * StartConnect moves from SOCKET_NULL to PRECONNECTING; Think then issues BeginConnect, polls for
 * completion and retries failed attempts until the timeout. On success it enters SOCKET_CONNECT,
 * where each call drains whatever frames are readable. A frame is a two-byte UInt16 length
 * (payload size plus one), one type byte and the payload, and a READSTATE machine keeps partial
 * headers and payloads across calls. Subclasses react through the VC_ virtual hooks, and every
 * close passes through CLOSING or ERRORCLOSING, which Think turns back into SOCKET_NULL.
 */
using System;
using System.Text;

using System.Net.Sockets;

namespace TELRELIN.Network
{
	public class TcpEndPointBase
	{
		private TcpClient m_socket;

		// 繋げようとしるIPアドレス
		public String m_RemoteConnectingIP;
		// 繋げようとしているポート
		public UInt16 m_RemoteConnectingPort;
		// 繋げ始めた時間
		public DateTime m_ConnectStartTime;
		// 繋げようとして放置しておく時間
		Int32 m_ConnectTimeOutTime;
	
		/// <summary>
		/// The outgoing flow is NULL, PRECONNECTING, CONNECTING, CONNECT, then CLOSING or
		/// ERRORCLOSING, and back to NULL; Think returns false on each step that ends in NULL.
		/// </summary>
		public enum SOCKSETSTATE
		{
			SOCKET_NULL = 0,						// 何もしてない
			SOCKET_CREATE = 1,						// ソケットを作った
			SOCKET_PRECONNECTING = 2,				// 接続する直前
			SOCKET_CONNECTING = 3,					// 接続中
			SOCKET_CONNECT = 4,						// 接続完了
			SOCKET_CLOSING = 5,						// 切断中
			SOCKET_ERRORCLOSING = 6,				// エラー切断中
		}
		private SOCKSETSTATE m_socketstate;

		public TcpEndPointBase()
			:this(new TcpClient())
		{
			// The chained constructor sets the state to CONNECT, so this constructor resets it to
			// SOCKET_NULL. The TcpClient it created is reused by the first PRECONNECTING step.
			m_socketstate = SOCKSETSTATE.SOCKET_NULL;
		}

		public TcpEndPointBase(TcpClient dstclient)
		{
			m_socket = dstclient;
			m_socket.NoDelay = true;

			m_readstate = READSTATE.IDLE;
			m_socketstate = SOCKSETSTATE.SOCKET_CONNECT;
			// The 3-byte buffer holds one frame header, and the 65535-byte buffer holds one
			// payload, the most a UInt16 length can describe.
			readpacketsizebuffer = new Byte[3];
			readpacketbuffer = new Byte[65535];
			readpacketbufferpos = 0;
			readpacketsize = 0;
		}

		public SOCKSETSTATE SocketStatus
		{
			get{return m_socketstate;}
		}

		public static string GetRemoteIPAddress(ulong id)
		{
			// Takes the upper 32 bits of id (dividing twice by 65536) and turns them into IPv4
			// bytes in BitConverter order. For example, on a little-endian machine an upper half
			// of 0x0100007F gives bytes 7F 00 00 01, which is 127.0.0.1.
			System.Net.IPAddress aIPAdd = new System.Net.IPAddress(BitConverter.GetBytes((uint)(id/65536U/65536U)));
			return aIPAdd.ToString();
		}

		public Boolean IsConnect()
		{
			return IsConnected;
		}
		public Boolean IsConnected
		{
			get
			{
				if(SocketStatus != SOCKSETSTATE.SOCKET_CONNECT)
					return false;
				return true;
			}
		}
		
		// 内部仕様	データ出力用ステート
		protected enum PROTOCOL_TYPE:byte
		{
			/// <summary>
			/// Sent as the third header byte; the receiver reads it back from
			/// readpacketsizebuffer[2].
			/// </summary>
			BINARY = 0,
			KEEPALIVE_PING = 1, // キープアライブのPing
			KEEPALIVE_PONG = 2, // キープアライブのPong
		}

		// 内部仕様	データ受信用のステート
		private enum READSTATE
		{
			IDLE = 0,		// 暇
			SIZE = 1,		// サイズ分読んでる最中
			DATA = 2,		// データサイズが確定した
			READING = 3,	// データを読んでる
		}
		private READSTATE m_readstate;
		/// <summary>
		/// Bytes 0 and 1 hold the length and byte 2 holds the type; the field is protected so the
		/// subclass can read the type of the frame just completed.
		/// </summary>
		protected Byte[] readpacketsizebuffer;
		private Int32 readpacketsize;
		private Byte[] readpacketbuffer;
		/// <summary>
		/// Counts the bytes already read: header bytes while in SIZE, payload bytes while in
		/// READING.
		/// </summary>
		private Int32 readpacketbufferpos;
		
		protected void SetSocketStatus(SOCKSETSTATE next)
		{
			SOCKSETSTATE old = m_socketstate;

			this.m_socketstate = next;

			// The hook runs after the field is changed, so SocketStatus already returns next
			// inside it.
			VC_SocketStatusChenge(old, next);
		}

		public virtual void VC_SocketStatusChenge(SOCKSETSTATE old, SOCKSETSTATE next)
		{
		}

		// 受け取って処理するときの関数
		// 返値>	処理を続けるなら真
		public virtual Boolean VC_RecvBinary(Byte[] binary, Int32 size)
		{
			return true;
		}

		// 関数としてpure化
		public virtual void VC_ConnectResult(ConnectedResult result)
		{

		}

		// 関数としてpure化
		public virtual void VC_DisConnect(int errorcode)
		{

		}

		// エラー発生
		public virtual void VC_Exception(Exception e)
		{

		}

		// Update用メソッド
		// 返値>	処理を続けると真
		public virtual Boolean Think()
		{
			switch (SocketStatus)
			{
			case SOCKSETSTATE.SOCKET_NULL:
				// 何もしてない
				break;
			case SOCKSETSTATE.SOCKET_CREATE:
				// ソケットを作りだした
				break;
			case SOCKSETSTATE.SOCKET_PRECONNECTING:
				// m_socket is null after a failed attempt, so each retry gets a fresh client.
				if (m_socket == null)
				{
					m_socket = new TcpClient();
					m_socket.NoDelay = true;
					m_readstate = READSTATE.IDLE;
				}
				SetSocketStatus(SOCKSETSTATE.SOCKET_CONNECTING);
				// No callback is given; completion is polled in the CONNECTING case on later Think
				// calls.
				m_Aysncs = m_socket.BeginConnect(m_RemoteConnectingIP, m_RemoteConnectingPort, null, this);
				break;
			case SOCKSETSTATE.SOCKET_CONNECTING:
				if (m_Aysncs.IsCompleted)
				{
					try
					{
						// A failed connect throws from EndConnect. The exception is swallowed, and
						// m_socket.Connected decides the outcome.
						m_socket.EndConnect(m_Aysncs);
					}
					catch (SocketException)
					{
					}
					if (m_socket.Connected)
					{
						SetSocketStatus(SOCKSETSTATE.SOCKET_CONNECT);
						VC_ConnectResult(ConnectedResult.Success);
						break;
					}
					//接続に失敗していたらやり直し
					m_socket.Close();
					// Going back to PRECONNECTING makes the next Think open a new client and try
					// again.
					m_socket = null;
					SetSocketStatus(SOCKSETSTATE.SOCKET_PRECONNECTING);
				}
				// m_ConnectStartTime is set only by StartConnect and RestartConnect, so all
				// retries share one deadline. With a 3000 ms timeout, attempts repeat until 3000
				// ms after the start; then TimeOut is reported once and Think returns false.
				TimeSpan span = DateTime.Now-m_ConnectStartTime;
				if(span.TotalMilliseconds > m_ConnectTimeOutTime)
				{
					if (m_socket != null)
					{
						m_socket.Close();
						m_socket = null;
					}
					SetSocketStatus(SOCKSETSTATE.SOCKET_NULL);
					VC_ConnectResult(ConnectedResult.TimeOut);
					return false;
				}
				break;
			case SOCKSETSTATE.SOCKET_CONNECT:
				// A dropped peer is noticed here or through a zero-byte read, and either way goes
				// to the orderly CLOSING state.
				if (!m_socket.Connected)
				{
					SetSocketStatus(SOCKSETSTATE.SOCKET_CLOSING);
					break;
				}
				RecvStream();
				break;
			// CLOSING and ERRORCLOSING both close the stream, drop the client and return to
			// SOCKET_NULL. They differ only in the code passed to VC_DisConnect, 0 or 1.
			case SOCKSETSTATE.SOCKET_CLOSING:
				// 切断すべきだけど
				if (m_socket != null)
				{
					if (m_socket.Connected)
						m_socket.GetStream().Close();
					m_socket.Close();
					m_socket = null;
				}
				SetSocketStatus(SOCKSETSTATE.SOCKET_NULL);
				VC_DisConnect(0);
				return false;
			case SOCKSETSTATE.SOCKET_ERRORCLOSING:
				// 切断すべきってか、既にエラー
				if(m_socket != null)
				{
					if (m_socket.Connected)
						m_socket.GetStream().Close();
					m_socket.Close();
					m_socket = null;
				}
				SetSocketStatus(SOCKSETSTATE.SOCKET_NULL);
				VC_DisConnect(1);
				return false;
			}

			return true;
		}

		#region Connect周りの動作
		public virtual NetworkError StartConnect(String ipaddr, UInt16 port, int connecttimeout)
		{
			// Allowed only from SOCKET_NULL. Nothing touches the network here; the connect starts
			// on the next Think.
			if(SOCKSETSTATE.SOCKET_NULL != SocketStatus)// 接続中じゃ無い
				return NetworkError.InvalidStatus;

			m_RemoteConnectingIP = ipaddr;
			m_RemoteConnectingPort = port;
			m_ConnectStartTime = DateTime.Now;
			m_ConnectTimeOutTime = connecttimeout;
			SetSocketStatus(SOCKSETSTATE.SOCKET_PRECONNECTING);

			return NetworkError.Success;
		}
		/// <summary>
		/// Unlike StartConnect, this skips the state check, so it can restart from any state.
		/// </summary>
		public virtual NetworkError RestartConnect(String ipaddr, UInt16 port, int connecttimeout)
		{
			m_RemoteConnectingIP = ipaddr;
			m_RemoteConnectingPort = port;
			m_ConnectStartTime = DateTime.Now;
			m_ConnectTimeOutTime = connecttimeout;
			SetSocketStatus(SOCKSETSTATE.SOCKET_PRECONNECTING);

			return NetworkError.Success;
		}

		public NetworkError CloseConnect()
		{
			if(m_socketstate == SOCKSETSTATE.SOCKET_NULL)//接続確立前
				return NetworkError.InvalidStatus;

			// Teardown and the VC_DisConnect call happen on the next Think.
			Close();
			return NetworkError.Success;
		}
		#endregion

		protected void Close()
		{
			SetSocketStatus(SOCKSETSTATE.SOCKET_CLOSING);
		}

		#region データの送受信系
		/// <summary>
		/// Writes synchronously. For a 10-byte payload it writes length bytes 0B 00 on a
		/// little-endian machine, then the type byte, then the 10 bytes; the receiver subtracts one
		/// to get 10 back.
		/// </summary>
		protected NetworkError SendBinary(Byte[] payload, Int32 payloadsize, PROTOCOL_TYPE ptype)
		{
			NetworkStream streamW;
			try
			{
				streamW = m_socket.GetStream();
				if (streamW.CanWrite == false)
				{
					// Any failure to get or use the stream switches to ERRORCLOSING, so the next
					// Think closes the connection.
					SetSocketStatus(SOCKSETSTATE.SOCKET_ERRORCLOSING);
					return NetworkError.InvalidStatus;
				}
			}
			catch (Exception)
			{
				SetSocketStatus(SOCKSETSTATE.SOCKET_ERRORCLOSING);
				return NetworkError.APIExcepted;
			}
			try
			{
				//ヘッダ部（サイズ）と（拡張種類）とデータ本体を投げる
				streamW.Write(BitConverter.GetBytes((UInt16)(payloadsize + 1)), 0, 2);
				streamW.Write(new Byte[1] { (Byte)ptype }, 0, 1);
				streamW.Write(payload, 0, payloadsize);
			}
			catch (Exception)
			{
				// エラー発生の場合は切断要求
				SetSocketStatus(SOCKSETSTATE.SOCKET_ERRORCLOSING);
				return NetworkError.APIExcepted;
			}
			return NetworkError.Success;
		}

		// データの送信
		protected void SendBinaryAsync(Byte[] payload, Int32 payloadsize, PROTOCOL_TYPE ptype)
		{
			NetworkStream streamW;
			try
			{
				streamW = m_socket.GetStream();
				if (streamW.CanWrite == false)
				{
					SetSocketStatus(SOCKSETSTATE.SOCKET_ERRORCLOSING);
					return;
				}
			}
			catch (Exception ex)
			{
				Debug.Loggers.Logger.Instance.Notice ("SendBinaryAsync\n" + ex.ToString ());
				SetSocketStatus(SOCKSETSTATE.SOCKET_ERRORCLOSING);
				return;
			}
			// Header and payload are copied into one array so that a single BeginWrite sends the
			// whole frame.
			Byte[] data = new Byte[3+payloadsize];
			try
			{
				//ヘッダ部（サイズ）と（拡張種類）とデータ本体を投げる
				Buffer.BlockCopy(BitConverter.GetBytes((UInt16)(payloadsize + 1)), 0, data, 0, 2);
				Buffer.BlockCopy(new Byte[1] { (Byte)ptype }, 0, data, 2, 1);
				Buffer.BlockCopy(payload, 0, data, 3, payloadsize);
				streamW.BeginWrite(data, 0, 3+payloadsize, myWriteCallBack, streamW);
			}
			catch (Exception ex)
			{
				// エラー発生の場合は切断要求
				Debug.Loggers.Logger.Instance.Notice ("SendBinaryAsync\n" + ex.ToString ());
				SetSocketStatus(SOCKSETSTATE.SOCKET_ERRORCLOSING);
			}
		}

		private void myWriteCallBack(IAsyncResult ar)
		{
			try
			{
				// The stream arrives as AsyncState; a failed completion marks the connection for
				// error closing.
				NetworkStream streamW = (NetworkStream)ar.AsyncState;
				streamW.EndWrite(ar);
			}
			catch (Exception ex)
			{
				Debug.Loggers.Logger.Instance.Notice ("myWriteCallBack\n" + ex.ToString ());
				SetSocketStatus(SOCKSETSTATE.SOCKET_ERRORCLOSING);
			}
		}

		// 接続の非同期結果
		IAsyncResult m_Aysncs;
	
		// ストリームの読み込み
		public void RecvStream()
		{
			NetworkStream streamR;
			try
			{
				streamR = this.m_socket.GetStream();
			}
			catch(Exception e)
			{
				// Stream切断まーたはエラー
				SocketExceptionError(e);
				return;
			}
			// Reads only while data is already buffered, so Read does not wait. A ReadPacket that
			// returns false (partial frame, close, or a handler asking to stop) leaves the rest
			// for the next Think.
			for (;;)
			{
				if (!streamR.CanRead)
					break;
				if (!streamR.DataAvailable)
					break;
				if (ReadPacket(ref streamR) == false)
					break;
			}
		}

		

		// パケット自信を構築して返す
		public Boolean ReadPacket(ref NetworkStream refstream)
		{
			Boolean result = false;
			// Each state resumes where the previous call stopped. A header arriving as 1 byte and
			// then 2 bytes goes IDLE, then SIZE with pos 1, then DATA.
			switch (m_readstate)
			{
			case READSTATE.IDLE:
				result = ReadPacketIdle(refstream);
				break;
			case READSTATE.SIZE:
				result = ReadPacketSize(refstream);
				break;
			case READSTATE.DATA:
				result = ReadPacketData(refstream);
				break;
			case READSTATE.READING:
				result = ReadPacketReading(refstream);
				break;
			default:
				result = false;
				break;
			}
			return result;
		}

		// 待機状態で読み込む
		// false切断する
		private Boolean ReadPacketIdle(NetworkStream refstream)
		{
			int result = 0;
			try
			{
				result = refstream.Read(readpacketsizebuffer, 0, 3);
			}
			catch (Exception e)
			{
				SocketExceptionError(e);
				return false;
			}
			if (result == 0)
			{
				// 読み込めないからstreamを切断
				SetSocketStatus(SOCKSETSTATE.SOCKET_CLOSING);
				return false;
			}
			if (result < 3)
			{
				// サイズ情報に足りないので待機へ移行
				m_readstate = READSTATE.SIZE;
				readpacketbufferpos = result;
				return false;
			}
			// サイズ情報のフル読み込みが終わったので次の状態へ移行
			readpacketsize = BitConverter.ToUInt16(readpacketsizebuffer, 0) - 1;
			m_readstate = READSTATE.DATA;
			return true;
		}

		// SIZE状態で実行する
		// false切断する
		private Boolean ReadPacketSize(NetworkStream refstream)
		{
			int result = 0;
			try
			{
				result = refstream.Read(readpacketsizebuffer, readpacketbufferpos, 3 - readpacketbufferpos);
			}
			catch (Exception e)
			{
				SocketExceptionError(e);
				return false;
			}
			if (result == 0)
			{
				// 既に接続が切れているので処理を中断する
				SetSocketStatus(SOCKSETSTATE.SOCKET_CLOSING);
				return false;
			}
			// Completes once the bytes from earlier calls plus this read reach the three header
			// bytes.
			if ((result + readpacketbufferpos) == 3)
			{
				// サイズの読み込みが終わったので次へ移行
				readpacketsize = BitConverter.ToUInt16(readpacketsizebuffer, 0) - 1;
				m_readstate = READSTATE.DATA;
				return true;
			}
			readpacketbufferpos += result;
			m_readstate = READSTATE.SIZE;
			// サイズ読み込みは未完了なので切る
			return false;
		}

		private Boolean ReadPacketReading(NetworkStream refstream)
		{
			int result = 0;
			try
			{
				result = refstream.Read(readpacketbuffer, readpacketbufferpos, readpacketsize - readpacketbufferpos);
			}
			catch (Exception e)
			{
				SocketExceptionError(e);
				return false;
			}
			if (result == 0)
			{
				// 既に接続が切れているので処理を中断する
				SetSocketStatus(SOCKSETSTATE.SOCKET_CLOSING);
				return false;
			}
			if ((result + readpacketbufferpos) == readpacketsize)
			{
				// データの読み込みが終わったので処理
				m_readstate = READSTATE.IDLE;
				// pos is reset before the hook runs so the next payload starts at offset 0; the
				// hook's result decides whether RecvStream keeps reading.
				readpacketbufferpos = 0;
				return VC_RecvBinary(readpacketbuffer, readpacketsize);
			}
			readpacketbufferpos += result;
			m_readstate = READSTATE.READING;
			// サイズ読み込みは未完了なので切る
			return false;
		}

		private Boolean ReadPacketData(NetworkStream refstream)
		{
			int result = 0;
			try
			{
				result = refstream.Read(readpacketbuffer, 0, readpacketsize);
			}
			catch (Exception ex)
			{
				SocketExceptionError(ex);
				result = 0;
			}
			if (result == 0)
			{
				// 既に接続が切れているので処理を中断する
				SetSocketStatus(SOCKSETSTATE.SOCKET_CLOSING);
				return false;
			}
			if (result == readpacketsize)
			{
				// データの読み込みが終わったので処理
				m_readstate = READSTATE.IDLE;
				return VC_RecvBinary(readpacketbuffer, result);
			}
			// A short first read switches to READING, with pos set to the bytes already received.
			readpacketbufferpos = result;
			m_readstate = READSTATE.READING;
			// サイズ読み込みは未完了なので切る
			return false;
		}
		#endregion

		#region エラー処理
		private void SocketExceptionError(System.Exception e)
		{
			Debug.Loggers.Logger.Instance.Error ("SocketExceptionError | " + e.ToString ());
			// The error state is set before the subclass hook runs, so handlers already see
			// ERRORCLOSING.
			SetSocketStatus(SOCKSETSTATE.SOCKET_ERRORCLOSING);
			VC_Exception(e);
		}
		#endregion
	}
}
