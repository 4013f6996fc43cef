// Stands in for the game server's answers to the main screen's windows: stage battles, shop purchases,
// hero draws, friends seen, mail read and tutorial flags.
using System;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	public partial class Server
	{
		public const int EXPAND = 5;
		private Random m_Random = new Random();

		// free points go first
		private static bool Pay(Player p, int nPrice)
		{
			PlayerDBData d = p.m_Data;
			if (d.point + d.freePoint < nPrice)
			{
				return false;
			}
			int nFree = Math.Min(d.freePoint, nPrice);
			d.freePoint -= nFree;
			d.point -= nPrice - nFree;
			return true;
		}

		private void On(Session s, C2M_CreateBattle m)
		{
			Player p = s.Player;
			_POINTDATA_ Point = _GAMEDATA_<uint, _POINTDATA_>.GetData(m.point);
			M2C_CreateBattle reply = new M2C_CreateBattle();
			if (Point == null || (Point.uOpen != 0 && !p.m_PointRecords.ContainsKey(Point.uOpen)) || p.GetEnergy(DateTime.Now) < Point.nAp)
			{
				reply.result = 1;
			}
			else
			{
				p.SetEnergy(p.GetEnergy(DateTime.Now) - Point.nAp, DateTime.Now);
				p.m_uBattlePoint = m.point;
				SendSelfData(s);
			}
			s.Send(reply);
		}

		// only the battle this player started counts; a win pays the stage's exp and money and counts the clear
		private void On(Session s, C2M_BattleResult m)
		{
			Player p = s.Player;
			M2C_BattleResult reply = new M2C_BattleResult();
			reply.uPointID = m.point;
			_POINTDATA_ Point = _GAMEDATA_<uint, _POINTDATA_>.GetData(m.point);
			if (m.win && p.m_uBattlePoint == m.point && Point != null)
			{
				DB_POINT_RECORD record;
				if (!p.m_PointRecords.TryGetValue(m.point, out record))
				{
					record = new DB_POINT_RECORD();
					record.point = m.point;
					p.m_PointRecords.Add(m.point, record);
				}
				record.count++;
				reply.bWin = true;
				reply.nExp = Point.nExp;
				reply.nMoney = Point.nMoney;
				reply.PointRecord = record;
				p.m_Data.money += Point.nMoney;
				p.AddExp(Point.nExp, DateTime.Now);
			}
			p.m_uBattlePoint = 0;
			SendSelfData(s);
			s.Send(reply);
		}

		private void On(Session s, C2M_EnergyResume m)
		{
			Player p = s.Player;
			M2C_EnergyResume reply = new M2C_EnergyResume();
			if (Pay(p, _PRICEDATA_.GetEnergyResume(0)))
			{
				p.SetEnergy(Math.Max(p.GetEnergy(DateTime.Now), p.m_Data.energyLimit), DateTime.Now);
				SendSelfData(s);
			}
			else
			{
				reply.result = 1;
			}
			s.Send(reply);
		}

		private void Expand(Session s, int nPrice, ref int nLimit)
		{
			if (Pay(s.Player, nPrice))
			{
				nLimit += EXPAND;
			}
			SendSelfData(s);
		}

		private void On(Session s, C2M_FenceExpand m)
		{
			Expand(s, _PRICEDATA_.GetFenceExpand(), ref s.Player.m_Data.heroLimit);
			M2C_FenceExpand reply = new M2C_FenceExpand();
			reply.nFenceLimit = s.Player.m_Data.heroLimit;
			s.Send(reply);
		}

		private void On(Session s, C2M_ItemExpand m)
		{
			Expand(s, _PRICEDATA_.GetItemExpand(), ref s.Player.m_nItemLimit);
			M2C_ItemExpand reply = new M2C_ItemExpand();
			reply.nItemLimit = s.Player.m_nItemLimit;
			s.Send(reply);
		}

		private void On(Session s, C2M_FriendExpand m)
		{
			Expand(s, _PRICEDATA_.GetFriendExpand(), ref s.Player.m_nFriendLimit);
			M2C_FriendExpand reply = new M2C_FriendExpand();
			reply.nFriendLimit = s.Player.m_nFriendLimit;
			s.Send(reply);
		}

		// type 1 costs reputation (price row 1), 2 and 3 points (rows 2, 3); each hero is picked by the
		// drawcard table's weights for that draw
		private void On(Session s, C2M_DrawCard m)
		{
			Player p = s.Player;
			M2C_DrawCard reply = new M2C_DrawCard();
			_PRICEDATA_ Price = _GAMEDATA_<uint, _PRICEDATA_>.GetData(m.type);
			_DRAWCARDDATA_[] Tables = { null, _DRAWCARDDATA_.g_FreeOneDraw, _DRAWCARDDATA_.g_PointOneDraw, _DRAWCARDDATA_.g_SpecialOneDraw, _DRAWCARDDATA_.g_FreeTenDraw, _DRAWCARDDATA_.g_PointTenDraw, _DRAWCARDDATA_.g_SpecialTenDraw };
			if (m.type < 1 || m.type > 3 || (m.count != 1 && m.count != 10) || p.m_Heros.Count + m.count > p.m_Data.heroLimit)
			{
				reply.result = 2;
			}
			else if (m.type == _DRAWCARDDATA_.FREE_DRAW ? p.m_Data.reputation < Price.Reputation * m.count : !Pay(p, Price.Point * m.count))
			{
				reply.result = 1;
			}
			else
			{
				if (m.type == _DRAWCARDDATA_.FREE_DRAW)
				{
					p.m_Data.reputation -= Price.Reputation * m.count;
				}
				int[] nProbs = Tables[m.type + (m.count == 10 ? 3 : 0)].nProbs;
				int nTotal = 0;
				foreach (int n in nProbs)
				{
					nTotal += n;
				}
				reply.heros = new DB_HERO_DATA[m.count];
				for (int i = 0; i < m.count; i++)
				{
					int nRoll = m_Random.Next(nTotal);
					int nRow = 0;
					while (nRoll >= nProbs[nRow])
					{
						nRoll -= nProbs[nRow++];
					}
					DB_HERO_DATA hero = DB_HERO_DATA.CreateHero((uint)_DRAWCARDDATA_.g_Hero.nProbs[nRow], 1, p.m_lLoginID);
					hero.rank = Math.Max(hero.rank, (byte)_DRAWCARDDATA_.g_Rank.nProbs[nRow]);
					p.m_Heros.Add(hero.uniqID, hero);
					reply.heros[i] = hero;
				}
				SendSelfData(s);
			}
			s.Send(reply);
		}

		private void On(Session s, C2M_UpdateFriendNumber m)
		{
			PlayerDBData d = s.Player.m_Data;
			foreach (M2C_DB_FRIEND_DATA friend in s.Player.m_Friends)
			{
				if (friend.lUniqueID <= m.lFriendNumber)
				{
					d.friendNumber = Math.Max(d.friendNumber, friend.lUniqueID);
				}
			}
			M2C_UPdateFriendNumber reply = new M2C_UPdateFriendNumber();
			reply.lFriendNumber = d.friendNumber;
			s.Send(reply);
		}

		private void On(Session s, C2M_ReadMail m)
		{
			M2C_DB_MAIL_DATA mail = s.Player.m_Mails.Find(x => x.lMailID == m.lMailID);
			if (mail != null)
			{
				mail.cRead = 1;
				M2C_ReadMail reply = new M2C_ReadMail();
				reply.lMailID = m.lMailID;
				s.Send(reply);
			}
		}

		// tutorial bits only add
		private void On(Session s, C2M_ModifyFlag m)
		{
			s.Player.m_Data.flag |= m.uFlag;
			M2C_ModifyFlag reply = new M2C_ModifyFlag();
			reply.uFlag = s.Player.m_Data.flag;
			s.Send(reply);
		}
	}
}
