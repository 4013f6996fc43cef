// Stands in for the game server's player record: one player's state, kept in memory.
using System;
using System.Collections.Generic;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	public class Player
	{
		// total exp where each player level starts (index 0 = level 1), from startplayer.txt
		public static long[] g_LevelExp;
		public static int g_nEnergyBase;
		public static int g_nEnergyPerLevel;

		public string m_Account;
		public long m_lLoginID;
		public PlayerDBData m_Data = new PlayerDBData();
		public long m_lLeader;
		public string m_pToken = string.Empty;
		public int m_nItemLimit = 100;
		public int m_nFriendLimit = 20;
		public uint m_uBattlePoint;
		public Dictionary<long, DB_HERO_DATA> m_Heros = new Dictionary<long, DB_HERO_DATA>();
		public Dictionary<long, DB_ITEM_DATA> m_Items = new Dictionary<long, DB_ITEM_DATA>();
		public Dictionary<byte, DB_AWARD_RECORD> m_AwardRecords = new Dictionary<byte, DB_AWARD_RECORD>();
		public Dictionary<uint, DB_POINT_RECORD> m_PointRecords = new Dictionary<uint, DB_POINT_RECORD>();
		public List<M2C_DB_AWARD_DATA> m_Awards = new List<M2C_DB_AWARD_DATA>();
		public List<DB_EXPLORE_DATA> m_Explores = new List<DB_EXPLORE_DATA>();
		public List<M2C_DB_FRIEND_DATA> m_Friends = new List<M2C_DB_FRIEND_DATA>();
		public List<M2C_DB_FRIEND_DATA> m_CheckFriends = new List<M2C_DB_FRIEND_DATA>();
		public List<M2C_DB_MAIL_DATA> m_Mails = new List<M2C_DB_MAIL_DATA>();

		// energy now: the stored base plus one a resume period, up to the limit (a base above it stays)
		public int GetEnergy(DateTime now)
		{
			PlayerDBData d = m_Data;
			if (d.energy >= d.energyLimit)
			{
				return d.energy;
			}
			long lGain = (now.Ticks - d.energyTime) / TimeSpan.TicksPerSecond / d.resumeSeconds;
			return (int)Math.Min(d.energyLimit, d.energy + lGain);
		}

		// keeps the time already run toward the next point
		public void SetEnergy(int nEnergy, DateTime now)
		{
			PlayerDBData d = m_Data;
			long lPeriod = d.resumeSeconds * TimeSpan.TicksPerSecond;
			d.energyTime = (GetEnergy(now) >= d.energyLimit || nEnergy >= d.energyLimit) ? now.Ticks : now.Ticks - (now.Ticks - d.energyTime) % lPeriod;
			d.energy = nEnergy;
		}

		// level, exp bounds and energy limit follow the exp
		public void AddExp(long lExp, DateTime now)
		{
			PlayerDBData d = m_Data;
			int nEnergy = GetEnergy(now);
			d.exp += lExp;
			int nLevel = 1;
			while (nLevel < g_LevelExp.Length && g_LevelExp[nLevel] <= d.exp)
			{
				nLevel++;
			}
			if (nLevel > d.level && d.level > 0)
			{
				// a level up fills the energy
				nEnergy = Math.Max(nEnergy, g_nEnergyBase + g_nEnergyPerLevel * (nLevel - 1));
			}
			d.level = (byte)nLevel;
			d.expLower = g_LevelExp[nLevel - 1];
			d.expHigher = nLevel < g_LevelExp.Length ? g_LevelExp[nLevel] : d.expLower;
			d.energyLimit = g_nEnergyBase + g_nEnergyPerLevel * (nLevel - 1);
			SetEnergy(nEnergy, now);
		}
	}
}
