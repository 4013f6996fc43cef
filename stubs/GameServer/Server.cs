// Stands in for the game server: accepts the game on loopback, speaks TcpEndPoint's framing and the protocol
// classes, keeps players in memory and answers each request through an On(Session, message) overload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	public class Session
	{
		public TcpEndPoint m_EndPoint;
		public Player Player;

		public void Send(ProtocolBase p)
		{
			m_EndPoint.SendProtocol(p);
		}
	}

	public partial class Server
	{
		private string m_pDataFolder;
		private TcpListener m_Listener;
		private Thread m_Thread;
		private volatile bool m_bRun;
		private List<Session> m_Sessions = new List<Session>();
		private ulong m_uLastID;
		public Dictionary<string, Player> m_Players = new Dictionary<string, Player>();

		public int Port
		{
			get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; }
		}

		public Server(string pDataFolder)
		{
			m_pDataFolder = pDataFolder;
			_GAMEDATA_.LoadDataFromXML1(ReadSetting);
			_GAMEDATA_.LoadDataFromXML2(ReadSetting);
			LoadLogin();
		}

		private XmlTextReader ReadSetting(string name)
		{
			string pPath = Path.Combine(m_pDataFolder, name + ".xml");
			if (!File.Exists(pPath))
			{
				pPath = Path.Combine(m_pDataFolder, "setting", name + ".xml");
			}
			return File.Exists(pPath) ? new XmlTextReader(pPath) : null;
		}

		public void Start(int port)
		{
			m_Listener = new TcpListener(IPAddress.Loopback, port);
			m_Listener.Start();
			m_bRun = true;
			m_Thread = new Thread(Run);
			m_Thread.IsBackground = true;
			m_Thread.Start();
		}

		public void Stop()
		{
			m_bRun = false;
			m_Thread.Join();
			foreach (Session s in m_Sessions)
			{
				s.m_EndPoint.Disconnect();
				s.m_EndPoint.Think();
			}
			m_Listener.Stop();
		}

		private void Run()
		{
			while (m_bRun)
			{
				while (m_Listener.Pending())
				{
					Session s = new Session();
					s.m_EndPoint = new TcpEndPoint(m_Listener.AcceptTcpClient(), ++m_uLastID);
					s.m_EndPoint.PrivateObject = s;
					s.m_EndPoint.BinaryReceived += OnReceived;
					m_Sessions.Add(s);
				}
				foreach (Session s in m_Sessions.ToArray())
				{
					if (!s.m_EndPoint.Think())
					{
						m_Sessions.Remove(s);
					}
				}
				Thread.Sleep(1);
			}
		}

		private void OnReceived(object sender, BinaryReceivedEventArgs e)
		{
			Session s = (Session)e.remoteEndPoint.PrivateObject;
			ProtocolBase p = ProtocolBase.Unpack(e.binary, e.size);
			if (p == null || (s.Player == null && !(p is C2A_Login)))
			{
				return;
			}
			MethodInfo pOn = GetType().GetMethod("On", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(Session), p.GetType() }, null);
			try
			{
				if (pOn != null)
				{
					lock (this)
					{
						pOn.Invoke(this, new object[] { s, p });
					}
				}
			}
			catch (TargetInvocationException ex)
			{
				Console.Error.WriteLine(p.ID + ": " + ex.InnerException);
			}
		}
	}
}
