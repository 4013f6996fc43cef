// Stands in for the game server's hero window answers: strengthen (combine), hero sale, item sale and item use.
using System;
using System.Collections.Generic;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	public partial class Server
	{
		public const int MAX_FOOD = 10;

		// heroes of the player by id, none twice, none in a team, exploring or locked; null if any fails
		private static List<DB_HERO_DATA> FreeHeros(Player p, long[] ids)
		{
			List<DB_HERO_DATA> heros = new List<DB_HERO_DATA>();
			foreach (long id in ids ?? new long[0])
			{
				DB_HERO_DATA hero;
				if (!p.m_Heros.TryGetValue(id, out hero) || hero.flag != 0 || heros.Contains(hero))
				{
					return null;
				}
				heros.Add(hero);
			}
			return heros;
		}

		// gain: the foods' combine exp, x2 (1 in 10) or x1.5 (2 in 10); exp stops at the level limit;
		// a food of the same hero raises the skill a level; free before the first tutorial (flag bit 1)
		private void On(Session s, C2M_CombineHero m)
		{
			Player p = s.Player;
			M2C_CombineHero reply = new M2C_CombineHero();
			DB_HERO_DATA eater;
			List<DB_HERO_DATA> foods = FreeHeros(p, m.Foods);
			if (!p.m_Heros.TryGetValue(m.Eater, out eater) || foods == null || foods.Count == 0 || foods.Count > MAX_FOOD || Array.IndexOf(m.Foods, m.Eater) >= 0)
			{
				reply.result = 2;
			}
			else if ((p.m_Data.flag & 1) != 0 && p.m_Data.money < eater.GetNeedMoney(foods.Count))
			{
				reply.result = 1;
			}
			else
			{
				if ((p.m_Data.flag & 1) != 0)
				{
					p.m_Data.money -= eater.GetNeedMoney(foods.Count);
				}
				long lExp = 0;
				foreach (DB_HERO_DATA food in foods)
				{
					lExp += food.GetCombineExp(eater.element);
					p.m_Heros.Remove(food.uniqID);
					_MAGICDATA_ magic = _GAMEDATA_<uint, _MAGICDATA_>.GetData(eater.skill);
					if (food.heroID == eater.heroID && magic != null && magic.uNext != 0)
					{
						eater.skill = magic.uNext;
					}
				}
				int nRoll = m_Random.Next(10);
				lExp = (nRoll == 0) ? lExp * 2 : ((nRoll < 3) ? lExp * 3 / 2 : lExp);
				byte cLimit = eater.GetLevelLimit();
				eater.exp = Math.Min(eater.exp + lExp, Math.Max(eater.exp, _EXPDATA_.g_HeroExp.GetExp(cLimit)));
				eater.level = Math.Min(_EXPDATA_.g_HeroExp.FindLevel(eater.exp), cLimit);
				reply.Hero = eater;
				reply.Foods = m.Foods;
			}
			reply.lMoney = p.m_Data.money;
			s.Send(reply);
		}

		// a hero sells for GetNeedMoney(1): its money value times its level
		private void On(Session s, C2M_SellHeros m)
		{
			Player p = s.Player;
			M2C_SellHeros reply = new M2C_SellHeros();
			List<DB_HERO_DATA> heros = FreeHeros(p, m.Heros);
			if (heros != null)
			{
				foreach (DB_HERO_DATA hero in heros)
				{
					p.m_Data.money += hero.GetNeedMoney(1);
					p.m_Heros.Remove(hero.uniqID);
				}
				reply.Heros = m.Heros;
			}
			reply.lMoney = p.m_Data.money;
			s.Send(reply);
		}

		private void On(Session s, C2M_SellItem m)
		{
			Player p = s.Player;
			M2C_SellItem reply = new M2C_SellItem();
			DB_ITEM_DATA item;
			reply.UniqID = m.UniqID;
			if (!p.m_Items.TryGetValue(m.UniqID, out item) || item.ItemData == null)
			{
				reply.result = 1;
			}
			else
			{
				p.m_Data.money += item.ItemData.nMoney;
				p.m_Items.Remove(m.UniqID);
			}
			reply.lMoney = p.m_Data.money;
			s.Send(reply);
		}

		// type 1 restores value energy (up to the limit, a level above it stays); a hero card (9) becomes
		// hero value while the hero limit allows; other items are not used
		private void On(Session s, C2M_UseItem m)
		{
			Player p = s.Player;
			M2C_UseItem reply = new M2C_UseItem();
			DB_ITEM_DATA item;
			reply.UniqID = m.UniqID;
			reply.result = 1;
			if (p.m_Items.TryGetValue(m.UniqID, out item) && item.ItemData != null)
			{
				if (item.ItemData.cType == 1)
				{
					int nEnergy = p.GetEnergy(DateTime.Now);
					p.SetEnergy(Math.Max(nEnergy, Math.Min(p.m_Data.energyLimit, nEnergy + (int)item.ItemData.uValue)), DateTime.Now);
					SendSelfData(s);
					reply.result = 0;
				}
				else if (item.ItemData.cType == _ITEMDATA_.HERO_CARD && p.m_Heros.Count < p.m_Data.heroLimit)
				{
					reply.Hero = DB_HERO_DATA.CreateHero(item.ItemData.uValue, 1, p.m_lLoginID);
					reply.result = (byte)(reply.Hero == null ? 1 : 0);
				}
				if (reply.result == 0)
				{
					if (reply.Hero != null)
					{
						p.m_Heros.Add(reply.Hero.uniqID, reply.Hero);
					}
					p.m_Items.Remove(m.UniqID);
				}
			}
			s.Send(reply);
		}
	}
}
