/*
 * Logs a player in through GameHarness, whose callback shapes the server-side player first, then
 * checks the main screen's status bar, leader panel, badges and energy timer against that data.
 * h.Frame steps the game, and h.RunUntil steps until a condition holds or a frame cap runs out.
 * GData holds the client's copy of what the server sent. The last test logs in twice in one
 * harness to show that the saved account brings back the same server player.
 */
using System;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;
using Xunit;

public class LoginTests
{
	/// <summary>
	/// Reads an "m:ss" timer label as total seconds and requires two-digit seconds, so "04:57"
	/// gives 4 * 60 + 57 = 297; a label without a colon throws at p[1].
	/// </summary>
	static int Seconds(UILabel pTimer)
	{
		string[] p = pTimer.text.Split(':');
		Assert.Equal(2, p[1].Length);
		return int.Parse(p[0]) * 60 + int.Parse(p[1]);
	}

	[Fact]
	public void StatusBarShowsThePlayerFromTheServer()
	{
		using (GameHarness h = new GameHarness())
		{
			MainScreenControll m = h.Login(p =>
			{
				// Sets every flag bit, which the tutorial test in MainScreenTests treats as every
				// tutorial already seen.
				p.m_Data.flag = ~0u;
				p.m_Data.point = 7;
				p.AddExp(150, DateTime.Now);
				p.SetEnergy(5, DateTime.Now);
				p.m_Awards.Add(new M2C_DB_AWARD_DATA());
				p.m_Explores.Add(new DB_EXPLORE_DATA { endTime = DateTime.Now.AddHours(-1).Ticks });
				p.m_Mails.Add(new M2C_DB_MAIL_DATA { lMailID = 4 });
				p.m_Friends.Add(new M2C_DB_FRIEND_DATA { lUniqueID = 9 });
				p.m_PointRecords.Add(3, new DB_POINT_RECORD { point = 3, count = 2 });
			});
			Assert.Equal("Adventurer", m.m_MainName.text);
			// 150 exp reaches level 2 with 50 into the level and 100 still to go, so the bar is 50
			// of 150 and the label reads NEXT 100.
			Assert.Equal("2", m.m_MainLevel.text);
			Assert.Equal("57", m.m_MainPoint.text);
			Assert.Equal("3000", m.m_MainCystal.text);
			Assert.Equal("100", m.m_MainReputation.text);
			Assert.Equal("NEXT 100", m.m_MainNextExp.text);
			Assert.Equal(50f / 150f, m.m_MainExpBar.transform.localScale.x, 3);
			Assert.Equal("Welcome, adventurer! The ruins are open.", m.m_Marquee.text);

			DB_HERO_DATA pLeader = h.Player.m_Heros[h.Player.m_lLeader];
			Assert.True(m.m_MainLeaderIcon.gameObject.activeSelf);
			Assert.Equal(pLeader.HeroData.pSprite, m.m_MainLeaderIcon.spriteName);
			Assert.Equal("LV." + pLeader.level, m.m_MainLeaderLevel.text);
			Assert.Equal(pLeader.rank.ToString(), m.m_MainLeaderRank.text);
			Assert.Equal(_HERODATA_.GetHeroType(pLeader.type), m.m_MainLeaderTypeIcon.spriteName);
			Assert.Equal(_HERODATA_.GetHeroElement(pLeader.element), m.m_MainLeaderElementIcon.spriteName);

			// the six login replies landed
			Assert.Equal(2, GData.PlayerParams.m_PointRecords[3].count);
			Assert.Single(GData.PlayerParams.m_Mails);
			// Each badge counts two items here: the friend plus unread mail 4, and the award plus
			// the exploration that ended an hour ago.
			Assert.Equal("2", m.m_NewFriend.text);
			Assert.Equal("2", m.m_NewAward.text);

			// energy 5 of 21 (level 2), one back every 300 s; the timer counts down each second
			h.Frame(31);
			Assert.Equal("5/21", m.m_MainEnergy.text);
			Assert.Equal(5f / 21f, m.m_MainEnergyBar.transform.localScale.x, 3);
			int nFirst = Seconds(m.m_MainAddTime);
			Assert.InRange(nFirst, 295, 300);
			h.Frame(31);
			Assert.InRange(nFirst - Seconds(m.m_MainAddTime), 1, 2);
		}
	}

	[Fact]
	public void EnergyAboveTheLimitHoldsTheBarFull()
	{
		using (GameHarness h = new GameHarness())
		{
			// Energy 30 over a limit of 20 still prints as 30/20, while the bar clamps at 1 and
			// the refill timer reads 00:00.
			MainScreenControll m = h.Login(p => { p.m_Data.flag = ~0u; p.SetEnergy(30, DateTime.Now); });
			h.Frame(31);
			Assert.Equal("30/20", m.m_MainEnergy.text);
			Assert.Equal(1f, m.m_MainEnergyBar.transform.localScale.x, 3);
			Assert.Equal("00:00", m.m_MainAddTime.text);

			// a request with a target shows NowLoading until its reply
			NetworkTask.PostPacket(new C2M_NothingToDo(), m);
			Assert.True(NowLoading.g_Instance != null);
			Assert.True(h.RunUntil(() => NowLoading.g_Instance == null, 300));
		}
	}

	[Fact]
	public void SecondStartLogsTheSamePlayerIn()
	{
		using (GameHarness h = new GameHarness())
		{
			h.Login();
			string pAccount = PlayerPrefs.GetString("Account");
			Assert.Equal(h.Player.m_Account, pAccount);
			string pInvite = GData.PlayerParams.m_pInviteId;
			// Reads and changes the server's player record under a lock on the server object, so
			// it cannot interleave with other code that locks it.
			lock (h.Server)
			{
				Assert.Equal(GData.g_NotifyToken.token, h.Player.m_pToken);
				Assert.NotEmpty(h.Player.m_pToken);
				// Changes the leader id on the server only; the second login must pick it up, and
				// with this id the leader icon stays hidden.
				h.Player.m_lLeader = 12345;
			}

			MainScreenControll m = h.Login();
			Assert.Equal(pAccount, GData.g_pAccount);
			Assert.Equal(pInvite, GData.PlayerParams.m_pInviteId);
			Assert.Single(h.Server.m_Players);
			Assert.False(m.m_MainLeaderIcon.gameObject.activeSelf);
		}
	}
}
