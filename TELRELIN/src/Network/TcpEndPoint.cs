/*
 * Adds events, zlib-compressed protocol messages and a ping/pong keepalive on top of the polled
 * framing in TcpEndPointBase. The owner calls Think repeatedly, and each call runs the keepalive
 * check before the base state machine. The base reads frames and hands each finished one to
 * VC_RecvBinary here, which branches on the frame's type byte. Data frames are decompressed and
 * raised through BinaryReceived, pings are answered with a pong, and pongs or data reset the
 * keepalive timer. Connection results, disconnects and caught exceptions reach subscribers through
 * the VC_ overrides.
 */
using System;
using System.Net.Sockets;

namespace TELRELIN.Network
{
	//
	// ～概要～
	//  Connect完了時に発生した
	// 
	public class ConnectedEventArgs : EventArgs
	{
		public ConnectedResult result;
		public TcpEndPoint remoteEndPoint;

		public ConnectedEventArgs(ConnectedResult result, TcpEndPoint remoteEndPoint)
		{
			this.result = result;
			this.remoteEndPoint = remoteEndPoint;
		}
	}

	//
	// ～概要～
	//  Disconnect時に発生した
	// 
	public class DisconnectedEventArgs : EventArgs
	{
		public TcpEndPoint remoteEndPoint;

		public DisconnectedEventArgs(TcpEndPoint remoteEndPoint)
		{
			this.remoteEndPoint = remoteEndPoint;
		}
	}

	//
	// ～概要～
	//  コンプリートキューにデータが溜まるたびに発生する
	// 
	public class BinaryReceivedEventArgs : EventArgs
	{
		public TcpEndPoint remoteEndPoint;
		/// <summary>
		/// When raised by TcpEndPoint, binary is a newly decompressed array and size is its full
		/// length.
		/// </summary>
		public Byte[] binary;
		public Int32 size;

		public BinaryReceivedEventArgs(TcpEndPoint remoteEndPoint, Byte[] binary, Int32 size)
		{
			this.remoteEndPoint = remoteEndPoint;
			this.binary = binary;
			this.size = size;
		}
	}

	//
	// ～概要～
	//  内部で例外を受け取ったら送られる
	// 
	public class ExceptionEventArgs : EventArgs
	{
		public Exception Exception;

		public ExceptionEventArgs(Exception exception)
		{
			this.Exception = exception;
		}
	}

	public class TcpEndPoint : TcpEndPointBase
	{		
		public event EventHandler<ConnectedEventArgs> Connected;
		public event EventHandler<DisconnectedEventArgs> Disconnected;
		public event EventHandler<BinaryReceivedEventArgs> BinaryReceived;
		public event EventHandler<ExceptionEventArgs> Excepted;
		

		protected virtual void OnConnected(ConnectedEventArgs e) 
		{ 
			if (Connected != null) 
			    Connected(this, e); 
		}

		protected virtual void OnDisConnect(DisconnectedEventArgs e)
		{
			if(Disconnected != null)
				Disconnected(this, e);
		}

		protected virtual void OnBinaryReceived(BinaryReceivedEventArgs e)
		{
			if(BinaryReceived != null)
			    BinaryReceived(this, e);
		}

		protected virtual void OnException(ExceptionEventArgs e)
		{
			if(Excepted != null)
			    Excepted(this, e);
		}
		
		// ユーザーが任意に利用できるオブジェクト
		private object m_PrivateObject;
		public object PrivateObject
		{
			get{return m_PrivateObject;}
			set{m_PrivateObject=value;}
		}
		
		// KeepAlive用のパケット間隔
		int m_keepAlivePingIntervalTime;
		public int keepAlivePingIntervalTime
		{
			get{return m_keepAlivePingIntervalTime;}
			set{m_keepAlivePingIntervalTime = value;}
		}

		// KeepAlive用のタイムアウト時間
		int m_keepAlivePingTimeOutTime;
		public int keepAlivePingTimeOutTime
		{
			get{return m_keepAlivePingTimeOutTime;}
			set{m_keepAlivePingTimeOutTime = value;}
		}
		
		public TcpEndPoint()
		{
			Initialize();
		}
				
		/// <summary>
		/// Meant for an already connected TcpClient: the base constructor puts the endpoint
		/// straight into SOCKET_CONNECT, so StartConnect is not needed.
		/// </summary>
		public TcpEndPoint(TcpClient dstclient, ulong id)
			: base(dstclient)
		{
			this.ID = id;
			Initialize();
		}

		/// <summary>
		/// Starts the keepalive clock at construction. The first ping goes out after 5000 ms with
		/// no data or pong, and a ping that goes unanswered for 15000 ms closes the connection.
		/// </summary>
		private void Initialize()
		{
			this.m_keepAliveLastPingTime = DateTime.Now;
			this.m_pingmode = PINGMODE.IDLE;
			keepAlivePingIntervalTime = 5000;
			keepAlivePingTimeOutTime = 15000;
		}

		// キーとなるIDを登録、unsignedでintを包含する
		public ulong ID{get;set;}

		private enum PINGMODE
		{
			IDLE = 0,		// 暇
			WAIT = 1,		// Pong待ち
		}
		
		// KeepAlive用のPING時間
		DateTime m_keepAliveLastPingTime;

		PINGMODE m_pingmode;
		/// <summary>
		/// When false, incoming pings get no pong and incoming pongs do not reset the timer;
		/// ProcKeepAlive still sends pings either way.
		/// </summary>
		public bool m_bPingPong = true;

		#region
		// 切断
		public void Disconnect()
		{
			// Only marks the state SOCKET_CLOSING; the socket is closed and Disconnected raised on
			// the next Think.
			this.Close();
		}

		public override void VC_ConnectResult(ConnectedResult result)
		{
			OnConnected(new ConnectedEventArgs(result, this));
		}

		public override void VC_DisConnect(int errorcode)
		{
			// The base passes 0 for an orderly close and 1 after an error, but that code is not
			// carried into DisconnectedEventArgs.
			OnDisConnect(new DisconnectedEventArgs(this));
		}

		public override void VC_Exception(Exception e)
		{
			OnException(new ExceptionEventArgs(e));
		}

		// パケットを受け取ったときの処理
		public override Boolean VC_RecvBinary(Byte[] binary, Int32 size)
		{
			// タイプでスイッチ
			switch (readpacketsizebuffer[2])
			{
				// readpacketsizebuffer[2] is the type byte of the header the base just read. An
				// unknown type marks the socket for closing, and returning false stops the base
				// read loop for this Think.
				case (Byte)PROTOCOL_TYPE.BINARY:// 実データ
					ReceiveProtocolBinary(binary, size);
					break;
				case (Byte)PROTOCOL_TYPE.KEEPALIVE_PING:// PING
					ReceiveProtocolKeepAlivePing(binary);
					break;
				case (Byte)PROTOCOL_TYPE.KEEPALIVE_PONG:// PONG
					ReceiveProtocolKeepAlivePong(binary);
					break;
				default:
					SetSocketStatus(SOCKSETSTATE.SOCKET_CLOSING);
					Debug.Loggers.Logger.Instance.Notice ("Not Impliment Protocol:{0}", readpacketsizebuffer[2]);
					return false;
			}
			return true;
		}

		private void ReceiveProtocolKeepAlivePong(Byte[] binary) // 打ち返しとめ
		{
			if (m_bPingPong)
			{
				// A pong clears WAIT and restarts the interval, so the next ping goes out
				// keepAlivePingIntervalTime ms later.
				this.m_keepAliveLastPingTime = DateTime.Now;
				this.m_pingmode = PINGMODE.IDLE;
			}
		}

		void ReceiveProtocolKeepAlivePing(Byte[] binary) // 打ち返し
		{
			if (m_bPingPong)
			{
				// The pong carries a one-byte zero payload whose content the receiving side never
				// reads.
				SendBinaryAsync(new Byte[1], 1, PROTOCOL_TYPE.KEEPALIVE_PONG);
			}
		}
		
		private void ReceiveProtocolBinary(Byte[] binary, Int32 size)// 内容を見て報告
		{
			Byte[] decompresstream;
			try 
			{
				// The base reuses one 65535-byte buffer for every frame, so only the first size
				// bytes belong to this frame; they are copied out before decompressing.
				Byte[] compressed = new Byte[size];
				Buffer.BlockCopy(binary, 0, compressed, 0, size);
				decompresstream = Ionic.Zlib.ZlibStream.UncompressBuffer(compressed);
			}
			catch(Exception ex)
			{
				// A frame that fails to decompress is logged and dropped; the connection stays
				// open and the keepalive timer is not reset.
				Debug.Loggers.Logger.Instance.Notice (
					"ReceiveProtocolBinary\n" + ex.ToString ());
				return;
			}
			OnBinaryReceived(new BinaryReceivedEventArgs(this, decompresstream, decompresstream.Length));

			// Received data counts as proof the peer is alive, so a steady flow of data keeps
			// pings from being sent.
			this.m_keepAliveLastPingTime = DateTime.Now;
			this.m_pingmode = PINGMODE.IDLE;
		}

		public NetworkError SendPong()
		{
			return SendBinary(new Byte[1], 1, PROTOCOL_TYPE.KEEPALIVE_PONG);
		}

		public NetworkError SendProtocol(ProtocolBase protcol)
		{
			protcol.Pack();
			// The limit is checked on the packed, uncompressed data, while the header's UInt16
			// length field carries the compressed size plus one.
			if(protcol.Data.Length > 65531)
			{
				return NetworkError.Overflow;
			}
			Byte[] data = Ionic.Zlib.ZlibStream.CompressBuffer(protcol.Data);
			return SendBinary(data, data.Length, PROTOCOL_TYPE.BINARY);
		}
		
		public void SendProtocolAsync(ProtocolBase protcol)
		{
			protcol.Pack();
			// Same limit as SendProtocol, but an oversized protocol is only logged and dropped,
			// with no error returned to the caller.
			if(protcol.Data.Length > 65531)
			{
				Debug.Loggers.Logger.Instance.Notice (
					"Send Protocol Too Large, Protcol Length = " + protcol.Data.Length);
				return;
			}
			Byte[] data = Ionic.Zlib.ZlibStream.CompressBuffer(protcol.Data);
			SendBinaryAsync(data, data.Length, PROTOCOL_TYPE.BINARY);
		}
		#endregion

		// KeepAliveの処理
		private void ProcKeepAlive()
		{
			// Keepalive runs only on an established connection, so nothing is pinged while
			// connecting or closing.
			if (this.SocketStatus != SOCKSETSTATE.SOCKET_CONNECT)
				return;

			switch(this.m_pingmode)
			{
			case PINGMODE.IDLE:
				TimeSpan span = DateTime.Now - this.m_keepAliveLastPingTime;
				if(span.TotalMilliseconds > this.m_keepAlivePingIntervalTime)
				{
					m_pingmode = PINGMODE.WAIT;
					SendBinaryAsync(new Byte[1], 1, PROTOCOL_TYPE.KEEPALIVE_PING);
					// Restarting the clock here makes the WAIT branch measure time since the ping
					// was sent. With the defaults of 5000 and 15000 ms, a silent peer is dropped
					// about 20 seconds after its last frame.
					this.m_keepAliveLastPingTime = DateTime.Now;
				}
				break;
			case PINGMODE.WAIT:
				span = DateTime.Now - this.m_keepAliveLastPingTime;
				if(span.TotalMilliseconds > this.m_keepAlivePingTimeOutTime)
				{
					// Close only sets SOCKET_CLOSING. Because Think calls base.Think right after,
					// the socket is torn down and Disconnected raised within the same Think call.
					this.Close();//ホントは切りたくないけどね
				}
				break;
			}
		}

		public override Boolean Think()
		{
			ProcKeepAlive();
			return base.Think();
		}
	}
}
