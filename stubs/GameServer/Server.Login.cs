// Stands in for the game server's login: accounts, the start player, player data and the main screen's login requests.
using System;
using System.Collections.Generic;
using System.IO;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	public partial class Server
	{
		public const byte AWARD_MONTHLOGIN = 20;

		private Dictionary<string, string> m_Start = new Dictionary<string, string>();
		private List<M2C_DB_GOVERNMENT_DATA> m_Government = new List<M2C_DB_GOVERNMENT_DATA>();
		private long m_lLastLoginID;

		private void LoadLogin()
		{
			foreach (string pLine in File.ReadAllLines(Path.Combine(m_pDataFolder, "startplayer.txt")))
			{
				int n = pLine.IndexOf('=');
				if (n > 0 && !pLine.StartsWith("#"))
				{
					m_Start[pLine.Substring(0, n)] = pLine.Substring(n + 1);
				}
			}
			Player.g_LevelExp = Array.ConvertAll(m_Start["levelexp"].Split(','), long.Parse);
			Player.g_nEnergyBase = int.Parse(m_Start["energy"]);
			Player.g_nEnergyPerLevel = int.Parse(m_Start["energyperlevel"]);
			foreach (string pLine in File.ReadAllLines(Path.Combine(m_pDataFolder, "government.txt")))
			{
				if (pLine.StartsWith("#"))
				{
					continue;
				}
				string[] pCols = pLine.Split('|');
				M2C_DB_GOVERNMENT_DATA data = new M2C_DB_GOVERNMENT_DATA();
				data.uID = uint.Parse(pCols[0]);
				data.uPic = uint.Parse(pCols[1]);
				data.content = pCols[2];
				m_Government.Add(data);
			}
		}

		public Player NewPlayer(string pAccount)
		{
			Player p = new Player();
			p.m_lLoginID = ++m_lLastLoginID;
			p.m_Account = string.IsNullOrEmpty(pAccount) ? Guid.NewGuid().ToString("N") : pAccount;
			PlayerDBData d = p.m_Data;
			d.name = m_Start["name"];
			d.inviteId = (100000000 + p.m_lLoginID * 7919).ToString();
			d.type = byte.Parse(m_Start["type"]);
			d.servant = byte.Parse(m_Start["servant"]);
			d.money = long.Parse(m_Start["money"]);
			d.point = int.Parse(m_Start["point"]);
			d.freePoint = int.Parse(m_Start["freepoint"]);
			d.reputation = int.Parse(m_Start["reputation"]);
			d.resumeSeconds = int.Parse(m_Start["resume"]);
			d.heroLimit = int.Parse(m_Start["herolimit"]);
			p.AddExp(0, DateTime.Now);
			p.SetEnergy(d.energyLimit, DateTime.Now);
			foreach (string pHero in m_Start["heros"].Split(','))
			{
				string[] pCols = pHero.Split(':');
				DB_HERO_DATA hero = DB_HERO_DATA.CreateHero(uint.Parse(pCols[0]), byte.Parse(pCols[1]), p.m_lLoginID);
				p.m_Heros.Add(hero.uniqID, hero);
				if (p.m_lLeader == 0)
				{
					p.m_lLeader = hero.uniqID;
					hero.flag |= DB_HERO_DATA.FLAG_ORGANIZE;
				}
			}
			foreach (string pItem in m_Start["items"].Split(','))
			{
				string[] pCols = pItem.Split(':');
				for (int i = 0; i < int.Parse(pCols[1]); i++)
				{
					DB_ITEM_DATA item = new DB_ITEM_DATA();
					item.UniqID = (p.m_lLoginID << 24) + p.m_Items.Count + 1;
					item.ItemID = uint.Parse(pCols[0]);
					item.Count = 1;
					p.m_Items.Add(item.UniqID, item);
				}
			}
			m_Players[p.m_Account] = p;
			return p;
		}

		private void SendSelfData(Session s)
		{
			M2C_SelfData data = new M2C_SelfData();
			data.data = s.Player.m_Data;
			data.serverTime = DateTime.Now.Ticks;
			s.Send(data);
		}

		private void On(Session s, C2A_Login m)
		{
			Player p;
			if (string.IsNullOrEmpty(m.account) || !m_Players.TryGetValue(m.account, out p))
			{
				p = NewPlayer(m.account);
			}
			s.Player = p;
			M2C_Heros heros = new M2C_Heros();
			heros.heros = new List<DB_HERO_DATA>(p.m_Heros.Values);
			s.Send(heros);
			M2C_Items items = new M2C_Items();
			items.items = new List<DB_ITEM_DATA>(p.m_Items.Values);
			s.Send(items);
			M2C_Government government = new M2C_Government();
			government.list = m_Government;
			s.Send(government);
			SendSelfData(s);
			A2C_EntryWorld entry = new A2C_EntryWorld();
			entry.account = p.m_Account;
			s.Send(entry);
		}

		private void On(Session s, C2A_NotifyToken m)
		{
			s.Player.m_pToken = m.token;
		}

		private void On(Session s, C2M_GetAward m)
		{
			M2C_GetAward reply = new M2C_GetAward();
			reply.awards = s.Player.m_Awards;
			s.Send(reply);
		}

		private void On(Session s, C2M_GetNotifyData m)
		{
			M2C_GetNotifyData reply = new M2C_GetNotifyData();
			reply.friends = s.Player.m_Friends;
			reply.checkFriends = s.Player.m_CheckFriends;
			reply.mails = s.Player.m_Mails;
			s.Send(reply);
		}

		private void On(Session s, C2M_SelfMember m)
		{
			M2C_SelfMember reply = new M2C_SelfMember();
			reply.leader = s.Player.m_lLeader;
			s.Send(reply);
		}

		private void On(Session s, C2M_GetActivity m)
		{
			M2C_GetActivity reply = new M2C_GetActivity();
			reply.myCard = m_Start["mycard"] == "1";
			reply.explores = s.Player.m_Explores;
			s.Send(reply);
		}

		private void On(Session s, C2M_PointRecord m)
		{
			M2C_PointRecord reply = new M2C_PointRecord();
			reply.records = new List<DB_POINT_RECORD>(s.Player.m_PointRecords.Values);
			s.Send(reply);
		}

		private void On(Session s, C2M_AwardRecord m)
		{
			M2C_AwardReocrd reply = new M2C_AwardReocrd();
			reply.records = new List<DB_AWARD_RECORD>(s.Player.m_AwardRecords.Values);
			s.Send(reply);
		}

		private void On(Session s, C2M_NothingToDo m)
		{
			M2C_NothingToDo reply = new M2C_NothingToDo();
			reply.serverTime = DateTime.Now.Ticks;
			s.Send(reply);
		}

		// the day's login record, once a day; the count starts again each month
		private void On(Session s, C2M_MONTHLOGIN m)
		{
			DateTime now = DateTime.Now;
			DB_AWARD_RECORD record;
			if (!s.Player.m_AwardRecords.TryGetValue(AWARD_MONTHLOGIN, out record))
			{
				record = new DB_AWARD_RECORD();
				record.AwardType = AWARD_MONTHLOGIN;
				s.Player.m_AwardRecords.Add(AWARD_MONTHLOGIN, record);
			}
			DateTime last = new DateTime(record.UpdateTime);
			if (last.Date == now.Date)
			{
				return;
			}
			record.Count = (last.Year == now.Year && last.Month == now.Month) ? record.Count + 1 : 1;
			record.UpdateTime = now.Ticks;
			M2C_MONTHLOGIN reply = new M2C_MONTHLOGIN();
			reply.record = record;
			s.Send(reply);
		}
	}
}
