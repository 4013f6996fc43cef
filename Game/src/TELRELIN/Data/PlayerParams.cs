/*
 * Holds the client's copy of player state. It is filled from server replies through SetSelfData,
 * SetActivity and direct writes to the public collections, and screens read it through getters.
 * Energy is not kept as a live count. GetEnergy and GetResumeTime derive it from the last server
 * count, its tick timestamp and the resume period, measured against GData.ServerTime. GetHeroList
 * builds a new sorted list on every call, so callers can reorder it without touching m_Heros.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace TELRELIN.Data
{
	public class PlayerParams
	{
		public Dictionary<long, DB_ITEM_DATA> m_Items = new Dictionary<long, DB_ITEM_DATA>();
		public Dictionary<long, DB_HERO_DATA> m_Heros = new Dictionary<long, DB_HERO_DATA>();
		public Dictionary<byte, DB_AWARD_RECORD> m_AwardRecords = new Dictionary<byte, DB_AWARD_RECORD>();
		public Dictionary<uint, DB_POINT_RECORD> m_PointRecords = new Dictionary<uint, DB_POINT_RECORD>();
		public Dictionary<uint, M2C_DB_GOVERNMENT_DATA> m_GovernmentList = new Dictionary<uint, M2C_DB_GOVERNMENT_DATA>();
		public Dictionary<long, M2C_DB_FRIEND_DATA> m_Friends = new Dictionary<long, M2C_DB_FRIEND_DATA>();
		public Dictionary<long, M2C_DB_MAIL_DATA> m_Mails = new Dictionary<long, M2C_DB_MAIL_DATA>();
		public List<M2C_DB_FRIEND_DATA> m_CheckFriendList = new List<M2C_DB_FRIEND_DATA>();
		public List<M2C_DB_AWARD_DATA> m_Awards = new List<M2C_DB_AWARD_DATA>();
		public List<DB_EXPLORE_DATA> m_Explores = new List<DB_EXPLORE_DATA>();
		/// <summary>
		/// When null, GetHeroList sorts by ascending uniqID.
		/// </summary>
		public Comparison<DB_HERO_DATA> m_HeroOrder;

		public uint m_uFlag;
		public float m_GlobalTime;
		public long m_lMoney;
		public int m_nHeroLimit;
		public byte m_cLevel;
		public byte m_cServant;
		public byte m_cType;
		public long m_lExp;
		public long m_lExpLowerBoundary;
		public long m_lExpHigherBoundary;
		public long m_lFriendNumber;
		public long m_lLeader;
		public string m_pInviteId = string.Empty;
		public string m_pName = string.Empty;

		private int m_nPoint;
		private int m_nFreePoint;
		private int m_nReputation;
		private int m_nEnergy;
		/// <summary>
		/// Server time, in DateTime ticks, at which m_nEnergy was counted.
		/// </summary>
		private long m_lEnergyTime;
		private int m_nEnergyLimit;
		private int m_nResumeSeconds;
		private bool m_bMyCard;
		private int m_nAwardCount;

		public void SetSelfData(PlayerDBData data)
		{
			m_pName = data.name;
			m_pInviteId = data.inviteId;
			m_cLevel = data.level;
			m_cServant = data.servant;
			m_cType = data.type;
			m_uFlag = data.flag;
			m_lExp = data.exp;
			m_lExpLowerBoundary = data.expLower;
			m_lExpHigherBoundary = data.expHigher;
			m_lMoney = data.money;
			m_nPoint = data.point;
			m_nFreePoint = data.freePoint;
			m_nReputation = data.reputation;
			m_nEnergy = data.energy;
			m_lEnergyTime = data.energyTime;
			m_nEnergyLimit = data.energyLimit;
			m_nResumeSeconds = data.resumeSeconds;
			m_nHeroLimit = data.heroLimit;
			m_lFriendNumber = data.friendNumber;
			// Local realtime clock at the moment of this update.
			m_GlobalTime = Time.realtimeSinceStartup;
		}

		public void SetActivity(M2C_GetActivity data)
		{
			m_bMyCard = data.myCard;
			m_Explores = data.explores;
		}

		public List<DB_HERO_DATA> GetHeroList()
		{
			// Works on a copy of the values, so sorting leaves the dictionary untouched.
			List<DB_HERO_DATA> Heros = new List<DB_HERO_DATA>(m_Heros.Values);
			Heros.Sort(m_HeroOrder ?? ((a, b) => a.uniqID.CompareTo(b.uniqID)));
			return Heros;
		}

		public int GetItemCount(uint ItemID)
		{
			int Count = 0;
			foreach (DB_ITEM_DATA Item in m_Items.Values)
			{
				if (Item.ItemID == ItemID)
				{
					// Adds Count across all stacks sharing the ItemID. The result is 0 when none
					// match.
					Count += Item.Count;
				}
			}
			return Count;
		}

		// Energy the server counted at m_lEnergyTime, plus one for every resume period since, up to the limit.
		public int GetEnergy()
		{
			// At or above the limit the stored value is returned unchanged, so over-limit energy
			// is not capped. The period check keeps the division below from being by zero.
			if (m_nEnergy >= m_nEnergyLimit || m_nResumeSeconds <= 0)
			{
				return m_nEnergy;
			}
			// Example: 600 s since m_lEnergyTime with a 180 s period gives 3 by integer division.
			// With 5 stored and a limit of 10, the result is 8.
			long lGain = (GData.ServerTime.Ticks - m_lEnergyTime) / TimeSpan.TicksPerSecond / m_nResumeSeconds;
			// Max(0, …) stops a server clock behind the timestamp from lowering energy.
			return (int)Math.Min(m_nEnergyLimit, m_nEnergy + Math.Max(0, lGain));
		}

		public int GetEnergyLimit()
		{
			return m_nEnergyLimit;
		}

		// Seconds until the next point comes back; 0 at or above the limit.
		public long GetResumeTime()
		{
			// GetEnergy caps at the limit, so this covers both full and over-limit energy.
			if (GetEnergy() >= m_nEnergyLimit)
			{
				return 0;
			}
			long lPassed = Math.Max(0, (GData.ServerTime.Ticks - m_lEnergyTime) / TimeSpan.TicksPerSecond);
			// Example: 600 s passed with a 180 s period gives 600 % 180 = 60, so 120 s remain. An
			// exact multiple returns the full period.
			return m_nResumeSeconds - lPassed % m_nResumeSeconds;
		}

		public int GetPoint()
		{
			return m_nPoint;
		}

		public int GetFreePoint()
		{
			return m_nFreePoint;
		}

		public int GetReputation()
		{
			return m_nReputation;
		}

		public int GetExploreEnd()
		{
			int Count = 0;
			foreach (DB_EXPLORE_DATA Explore in m_Explores)
			{
				// Counts explorations whose endTime is at or before the current server tick.
				if (Explore.endTime <= GData.ServerTime.Ticks)
				{
					Count++;
				}
			}
			return Count;
		}

		public void CalAward()
		{
			// A snapshot: GetAllAwardCount returns the size at the last CalAward call, not the
			// live list size.
			m_nAwardCount = m_Awards.Count;
		}

		public int GetAllAwardCount()
		{
			return m_nAwardCount;
		}

		public bool MyCardIsOpen()
		{
			return m_bMyCard;
		}
	}
}
