/*
 * Drives the main screen through GameHarness: each test logs in with a server-side player set up
 * by a callback, taps buttons by object and handler name, steps frames or waits with RunUntil,
 * then checks windows, labels, music, the server's player record and the client's GData copy. Tab
 * switching, tutorials, queued sub-scenes, the Escape key, the daily login panel, badges, the
 * shop, draws, stages and the music switch each get their own test. Queued reads NetworkTask's
 * private send queue by reflection, so a test sees a request before it is sent. Several tests log
 * in again inside the same harness.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GameServer;
using TELRELIN.Network;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;
using Xunit;
using W = MainScreenControll.Wnd;

public class MainScreenTests
{
	const string MAIN = "MainScreen(Clone)";

	/// <summary>
	/// Name of the clip playing on the Music object, or null when the object or its AudioSource is
	/// missing or nothing is playing.
	/// </summary>
	static string Music()
	{
		GameObject g = Engine.Find("Music");
		AudioSource a = g != null ? g.GetComponent<AudioSource>() : null;
		return a != null && a.isPlaying ? a.clip.name : null;
	}

	/// <summary>
	/// Component of type T on the named object, or null when no such object is found.
	/// </summary>
	static T Comp<T>(string obj) where T : Component
	{
		GameObject g = Engine.Find(obj);
		return g != null ? g.GetComponent<T>() : null;
	}

	// what the game queued for the server and has not sent yet
	static List<ProtocolID> Queued()
	{
		// Copies the private static queue into a list, so IDs are read without taking packets out;
		// if the field is renamed, GetField returns null and this line throws.
		var q = (Queue<ProtocolBase>)typeof(NetworkTask).GetField("m_SendQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		return new List<ProtocolBase>(q).ConvertAll(p => p.ID);
	}

	static void Key(GameHarness h)
	{
		// One frame after the press lets the Escape handlers run before the test checks state.
		Input.PressKey(KeyCode.Escape);
		h.Frame();
	}

	// a tab, then frames until its window stands with the touch blocker off
	static void Tab(GameHarness h, MainScreenControll m, string pTab, W eWnd)
	{
		h.Tap(MAIN, pTab);
		// Waits up to 300 frames for the window to be current, the transparent blocker off and no
		// NowLoading overlay; the tab name labels a failure. Two more frames are then stepped.
		Assert.True(h.RunUntil(() => m.m_NowWnd == eWnd && !m.TransparentMark.activeSelf && Engine.Find("NowLoading(Clone)") == null, 300), pTab);
		h.Frame(2);
	}

	static void CloseMonthLogin(GameHarness h, MainScreenControll m)
	{
		// Login opens the monthly login panel, so this waits for it and closes it with its back
		// area, leaving the test on the news window.
		Assert.True(h.RunUntil(() => m.m_MonthLoginControl != null, 300));
		h.Tap("MonthLogin(Clone)", "TouchBack");
	}

	[Fact]
	public void TabsLeaveTheOpenWindowAndOpenTheirOwn()
	{
		using (GameHarness h = new GameHarness())
		{
			MainScreenControll m = h.Login(p => p.m_Data.flag = ~0u);
			CloseMonthLogin(h, m);
			Assert.Equal(W.NEWS, m.m_NowWnd);
			NewsControl pNews = m.m_NewsControl;
			Tab(h, m, "VestigesOnClick", W.VESTIGES);
			// Uses == rather than Assert.Null because a destroyed UnityEngine object compares
			// equal to null; the old news window must be gone.
			Assert.True(pNews == null);
			VestigesWndControll pVestiges = m.m_VestigesWndControll;
			Assert.Equal("1 Forest Ruins", Comp<UILabel>("1").text);
			Assert.Equal("2 Sunken Temple (LOCK)", Comp<UILabel>("2").text);
			// its own tab on its menu does nothing; from a map it returns to the menu
			h.Tap(MAIN, "VestigesOnClick");
			h.Frame(3);
			// The same instance after three frames means the window was not rebuilt.
			Assert.True(pVestiges == m.m_VestigesWndControll && pVestiges != null);
			h.Tap("VestigesWnd(Clone)", "OnSelect", "1");
			Assert.Equal(VestigesWndControll.Scene.Map, pVestiges.m_NowScene);
			Tab(h, m, "VestigesOnClick", W.VESTIGES);
			// Leaving from the map destroys the window and builds a new one that opens on its
			// menu.
			Assert.True(pVestiges == null);
			Assert.Equal(VestigesWndControll.Scene.Menu, m.m_VestigesWndControll.m_NowScene);

			Tab(h, m, "ShopOnClick", W.SHOP);
			Assert.True(m.m_VestigesWndControll == null && m.m_ShopWndControll != null);
			Tab(h, m, "DrawOnClick", W.DRAW);
			Assert.True(m.m_ShopWndControll == null);
			DrawWndControl pDraw = m.m_DrawWndControl;
			// As with vestiges, tapping the draw tab while on its menu keeps the same window.
			h.Tap(MAIN, "DrawOnClick");
			h.Frame(3);
			Assert.True(pDraw == m.m_DrawWndControl && pDraw != null);
			Tab(h, m, "FriendOnClick", W.FRIEND);
			Assert.True(pDraw == null);
			Tab(h, m, "SetOnClick", W.SET);
			Assert.True(m.m_FriendWndControll == null && m.m_SetWndControll != null);
			Tab(h, m, "HeroOnClick", W.HERO);
			Assert.True(m.m_SetWndControll == null && m.m_HeroWndControl != null);
		}
	}

	[Fact]
	public void TutorialsShowWhileTheirBitIsClearAndClosingSetsIt()
	{
		using (GameHarness h = new GameHarness())
		{
			// the first tutorial stands before the home screen
			MainScreenControll m = h.Login(p => p.m_Data.flag = 0);
			Assert.Equal("Welcome! The tabs below lead to every window.", Comp<TutorialWnd>("TutorialWnd(Clone)").m_Text.text);
			Assert.True(m.m_NewsControl == null);
			h.Tap("TutorialWnd(Clone)", "Close");
			// Closing sets bit 1 on the client copy and on the server's stored flag.
			Assert.True(h.RunUntil(() => GData.PlayerParams.m_uFlag == 1 && m.m_NewsControl != null, 300));
			Assert.Equal(1u, h.Player.m_Data.flag);

			// The three arrays go together by index. The second vestiges visit has bit 0 because
			// its bit is already set, so no tutorial may show.
			string[] pTabs = { "VestigesOnClick", "ShopOnClick", "FriendOnClick", "SetOnClick", "VestigesOnClick", "HeroOnClick" };
			W[] eWnds = { W.VESTIGES, W.SHOP, W.FRIEND, W.SET, W.VESTIGES, W.HERO };
			uint[] uBits = { 2, 8, 16, 32, 0, 4 };
			for (int i = 0; i < pTabs.Length; i++)
			{
				Tab(h, m, pTabs[i], eWnds[i]);
				if (uBits[i] == 0)
				{
					Assert.Null(Engine.Find("TutorialWnd(Clone)"));
					continue;
				}
				TutorialWnd t = Comp<TutorialWnd>("TutorialWnd(Clone)");
				// the set window's tutorial is 32 while notice 2's picture is not 1
				Assert.Equal((int)uBits[i], t.m_nTutorial);
				h.Tap("TutorialWnd(Clone)", "Close");
				// Waits for the client copy to gain the bit, then checks that the server's copy
				// has it too.
				Assert.True(h.RunUntil(() => (GData.PlayerParams.m_uFlag & uBits[i]) != 0, 300));
				Assert.True((h.Player.m_Data.flag & uBits[i]) != 0);
			}
			// shared bits: 9 and 11 mark 8's, 33 marks 32's, 10 is kept on the device
			h.Player.m_Data.flag = 1;
			TutorialWnd.CreateTutorialWnd(11);
			h.Tap("TutorialWnd(Clone)", "Close");
			TutorialWnd.CreateTutorialWnd(33);
			h.Tap("TutorialWnd(Clone)", "Close");
			TutorialWnd.CreateTutorialWnd(10);
			h.Tap("TutorialWnd(Clone)", "Close");
			// 41 = 1 | 8 | 32: the client word ends as the server's reset value plus the bits for
			// 11 and 33. The 2, 4 and 16 set earlier are gone, and 10 adds no bit.
			Assert.True(h.RunUntil(() => GData.PlayerParams.m_uFlag == 41, 300));
			// Tutorial 10 is recorded in PlayerPrefs instead of the flag.
			Assert.Equal(1, PlayerPrefs.GetInt("MyCardTutorial", 0));
		}
	}

	[Fact]
	public void NextWndOpensTheSubSceneOnce()
	{
		using (GameHarness h = new GameHarness())
		{
			// Reputation 0 shows that a queued draw scene opens without paying anything.
			MainScreenControll m = h.Login(p => { p.m_Data.flag = ~0u; p.m_Data.reputation = 0; });
			CloseMonthLogin(h, m);
			var pDraws = new Dictionary<MainScreenControll.NextWnd, string> {
				{ MainScreenControll.NextWnd.REPUTATION_DRAW, "Reputation draw: 200 reputation a hero" },
				{ MainScreenControll.NextWnd.POINT_DRAW, "Point draw: 5 points a hero" },
				{ MainScreenControll.NextWnd.SPECAIL_DRAW, "Special draw: 10 points a hero" } };
			foreach (var One in pDraws)
			{
				// Setting m_NextWnd before the tab makes the draw window open straight in its DRAW
				// scene with that draw's text. The screen then clears it to NONE, so it acts only
				// once.
				m.m_NextWnd = One.Key;
				Tab(h, m, "DrawOnClick", W.DRAW);
				Assert.Equal(DrawWndControl.Scene.DRAW, m.m_DrawWndControl.m_NowScene);
				Assert.Equal(One.Value, m.m_DrawWndControl.m_Draw.text);
				Assert.Equal(MainScreenControll.NextWnd.NONE, m.m_NextWnd);
			}
			// back to the draw menu; the tab is then idle there
			Key(h);
			Assert.Equal(DrawWndControl.Scene.MENU, m.m_DrawWndControl.m_NowScene);

			var pHeros = new Dictionary<MainScreenControll.NextWnd, HeroWndControl.Scene> {
				{ MainScreenControll.NextWnd.HEROSELL, HeroWndControl.Scene.SELL },
				{ MainScreenControll.NextWnd.HEROCOMBINE, HeroWndControl.Scene.COMBINE },
				{ MainScreenControll.NextWnd.ITEMSELL, HeroWndControl.Scene.ITEMLIST } };
			foreach (var One in pHeros)
			{
				// Leaving the hero window first makes the hero tab build a fresh window, which
				// reads m_NextWnd.
				Tab(h, m, "DrawOnClick", W.DRAW);
				m.m_NextWnd = One.Key;
				Tab(h, m, "HeroOnClick", W.HERO);
				Assert.Equal(One.Value, m.m_HeroWndControl.m_NowScene);
				Assert.Equal(MainScreenControll.NextWnd.NONE, m.m_NextWnd);
			}
		}
	}

	[Fact]
	public void EscapeClosesPanelsGoesBackAndOffersToQuitOnce()
	{
		using (GameHarness h = new GameHarness())
		{
			MainScreenControll m = h.Login(p => { p.m_Data.flag = ~0u; p.AddExp(150, DateTime.Now); });
			Assert.True(h.RunUntil(() => m.m_MonthLoginControl != null, 300));
			Tab(h, m, "VestigesOnClick", W.VESTIGES);
			// These two selections lead from the menu through the island to a map, and Escape then
			// walks back one scene at a time.
			h.Tap("VestigesWnd(Clone)", "OnSelect", "10001");
			h.Tap("VestigesWnd(Clone)", "OnSelect", "11");
			Assert.Equal(VestigesWndControll.Scene.Map, m.m_VestigesWndControll.m_NowScene);
			// The first press closes the monthly login panel that is still open and leaves the map
			// as it is.
			Key(h);
			Assert.True(m.m_MonthLoginControl == null);
			Assert.Equal(VestigesWndControll.Scene.Map, m.m_VestigesWndControll.m_NowScene);
			Key(h);
			Assert.Equal(VestigesWndControll.Scene.Island, m.m_VestigesWndControll.m_NowScene);
			Key(h);
			Assert.Equal(VestigesWndControll.Scene.Menu, m.m_VestigesWndControll.m_NowScene);
			Key(h);
			// From the vestiges menu, Escape returns to the news window within 30 frames.
			Assert.True(h.RunUntil(() => m.m_NowWnd == W.NEWS && m.m_NewsControl != null, 30));
			// On news, the first press asks to quit and the second must not stack a second dialog.
			Key(h);
			Key(h);
			Assert.Equal("Quit the game?", Comp<CommonAskWnd>("CommonYesNoWnd(Clone)").m_Text.text);
			Assert.Null(Engine.Find("CommonYesNoWnd(Clone)#1"));
			h.Tap("CommonYesNoWnd(Clone)", "OnCancel");
			Assert.Null(Engine.Find("CommonYesNoWnd(Clone)"));
			// After a cancel, the key asks again.
			Key(h);
			Assert.NotNull(Engine.Find("CommonYesNoWnd(Clone)"));

			// before the first tutorial the key only offers to quit
			m = h.Login(p => p.m_Data.flag = 0);
			Key(h);
			Assert.NotNull(Engine.Find("CommonYesNoWnd(Clone)"));
			// The tutorial stays open under the quit prompt.
			Assert.NotNull(Engine.Find("TutorialWnd(Clone)"));
		}
	}

	[Fact]
	public void DayRolloverPromptsOnceAndMonthLoginAsksOnceADay()
	{
		using (GameHarness h = new GameHarness())
		{
			MainScreenControll m = h.Login(p => p.m_Data.flag = ~0u);
			// The first login of the day opens the panel, stores the invite id plus today's
			// yyyyMMdd as the device mark, and adds one month-login award record.
			Assert.True(h.RunUntil(() => m.m_MonthLoginControl != null, 300));
			Assert.Equal("Login day 1: today's reward is yours.", Comp<UILabel>("m_Day").text);
			string pDate = DateTime.Now.ToString("yyyyMMdd");
			Assert.Equal(GData.PlayerParams.m_pInviteId + pDate, PlayerPrefs.GetString("MonthLogin", ""));
			Assert.Equal(1, GData.PlayerParams.m_AwardRecords[Server.AWARD_MONTHLOGIN].Count);
			h.Tap("MonthLogin(Clone)", "TouchBack");

			// m_ChangeTime is private, so reflection sets it ten hours behind server time, and the
			// next tab tap meets a new day.
			FieldInfo pMark = typeof(MainScreenControll).GetField("m_ChangeTime", BindingFlags.NonPublic | BindingFlags.Instance);
			GData.ServerTime = DateTime.Today.AddHours(12);
			pMark.SetValue(m, DateTime.Today.AddHours(2));
			// The tab tap shows the new-day prompt instead of switching; a second tap while it
			// stands opens no second copy.
			h.Tap(MAIN, "ShopOnClick");
			Assert.Equal("A new day has begun.", Comp<CommonAskWnd>("CommonAskWnd(Clone)").m_Text.text);
			h.Tap(MAIN, "FriendOnClick");
			Assert.Null(Engine.Find("CommonAskWnd(Clone)#1"));
			// Cancel queues C2M_NothingToDo but no C2M_MONTHLOGIN, since today's device mark is
			// already stored. It also moves m_ChangeTime up to server time, so the Set tab later
			// shows no prompt.
			Engine.Find("CommonAskWnd(Clone)").SendMessage("OnCancel");
			Assert.Contains(ProtocolID.C2M_NothingToDo, Queued());
			Assert.DoesNotContain(ProtocolID.C2M_MONTHLOGIN, Queued());
			Assert.True((DateTime)pMark.GetValue(m) >= DateTime.Today.AddHours(12));
			h.Frame(10);
			h.Tap(MAIN, "SetOnClick");
			Assert.Null(Engine.Find("CommonAskWnd(Clone)"));

			// another day's mark asks the server again; its reply opens the panel
			PlayerPrefs.SetString("MonthLogin", GData.PlayerParams.m_pInviteId + "20000101");
			// Both the device mark and the server's award record now point to an earlier day, so
			// the next tab asks the server again.
			h.Player.m_AwardRecords[Server.AWARD_MONTHLOGIN].UpdateTime = DateTime.Now.AddDays(-1).Ticks;
			Engine.Find(MAIN).SendMessage("VestigesOnClick");
			Assert.Contains(ProtocolID.C2M_MONTHLOGIN, Queued());
			CloseMonthLogin(h, m);
			Assert.Equal(GData.PlayerParams.m_pInviteId + pDate, PlayerPrefs.GetString("MonthLogin", ""));
		}
	}

	[Fact]
	public void BadgesCountNewsAndAwardsAndFallWhenSeen()
	{
		using (GameHarness h = new GameHarness())
		{
			MainScreenControll m = h.Login(p =>
			{
				p.m_Data.flag = ~0u;
				// friendNumber 5 with friends 5 and 9: only 9 counts as new.
				p.m_Data.friendNumber = 5;
				p.m_Friends.Add(new M2C_DB_FRIEND_DATA { lUniqueID = 5, pName = "Old" });
				p.m_Friends.Add(new M2C_DB_FRIEND_DATA { lUniqueID = 9, pName = "New" });
				p.m_CheckFriends.Add(new M2C_DB_FRIEND_DATA { lLoginID = 77, pName = "Asks" });
				p.m_Mails.Add(new M2C_DB_MAIL_DATA { lMailID = 1, pTitle = "Hello", pContent = "Welcome" });
				p.m_Mails.Add(new M2C_DB_MAIL_DATA { lMailID = 2, pTitle = "Gift", cRead = 1 });
				p.m_Awards.Add(new M2C_DB_AWARD_DATA());
				p.m_Explores.Add(new DB_EXPLORE_DATA { endTime = DateTime.Now.AddHours(-1).Ticks });
				p.m_Explores.Add(new DB_EXPLORE_DATA { endTime = DateTime.Now.AddHours(1).Ticks });
			});
			CloseMonthLogin(h, m);
			// 3 = new friend 9 + the request from 77 + unread mail 1, since mail 2 has cRead 1. 2
			// = the award + the exploration that ended an hour ago; the one ending in an hour is
			// not counted.
			Assert.Equal("3", m.m_NewFriend.text);
			Assert.Equal("2", m.m_NewAward.text);
			Tab(h, m, "FriendOnClick", W.FRIEND);
			Assert.Equal("F9 New LV.0 NEW", Comp<UILabel>("F9").text);
			// Opening the list marks friend 9 as seen: the server's friendNumber becomes 9 and the
			// badge drops to 2.
			Assert.True(h.RunUntil(() => m.m_NewFriend.text == "2", 300));
			Assert.Equal(9, h.Player.m_Data.friendNumber);
			h.Tap("FriendWnd(Clone)", "ReadMail", "1");
			Assert.Equal("Hello\nWelcome", m.m_FriendWndControll.m_Mail.text);
			// Reading mail 1 marks it read on the server and takes the badge to 1.
			Assert.True(h.RunUntil(() => m.m_NewFriend.text == "1", 300));
			Assert.Equal(1, h.Player.m_Mails[0].cRead);
			Key(h);
			Assert.Equal("M1 Hello", Comp<UILabel>("M1").text);
			// The request is cleared in both the server's list and the client copy. SetNewsIcon
			// then recounts, and the empty badge is hidden.
			h.Player.m_CheckFriends.Clear();
			GData.PlayerParams.m_CheckFriendList.Clear();
			m.SetNewsIcon();
			Assert.False(m.m_NewFriend.gameObject.activeSelf);
		}
	}

	/// <summary>
	/// Taps a shop button, then confirms in the yes/no window.
	/// </summary>
	static void Buy(GameHarness h, string pBuy)
	{
		h.Tap("ShopWnd(Clone)", pBuy);
		h.Tap("CommonYesNoWnd(Clone)", "OnOK");
	}

	[Fact]
	public void ShopPurchasesReachTheirResponsesAndUnaffordableOnesAreRefused()
	{
		using (GameHarness h = new GameHarness())
		{
			MainScreenControll m = h.Login(p => { p.m_Data.flag = ~0u; p.m_Data.point = 10; p.m_Data.freePoint = 0; p.SetEnergy(3, DateTime.Now); });
			CloseMonthLogin(h, m);
			Tab(h, m, "ShopOnClick", W.SHOP);
			ShopWndControll s = m.m_ShopWndControll;
			// Prices of 1, 3, 4 and 2 against 10 points and no free points leave 9, 6, 2 and 0
			// after each buy.
			Assert.Equal("Energy refill 1 / Hero limit 3 / Item limit 4 / Friend limit 2 (points)", s.m_Price.text);
			string[] pBuys = { "EnergyResume", "FenceExpand", "ItemExpand", "FriendExpand" };
			string[] pShows = { "Energy is now 20.", "Hero limit is now 35.", "Item limit is now 105.", "Friend limit is now 25." };
			string[] pPoints = { "9", "6", "2", "0" };
			for (int i = 0; i < 4; i++)
			{
				Buy(h, pBuys[i]);
				Assert.True(h.RunUntil(() => s.m_NowSence == ShopWndControll.Sence.SUCCESS, 300), pBuys[i]);
				Assert.Equal(pShows[i], s.m_Success.text);
				Assert.Equal(pPoints[i], m.m_MainPoint.text);
				// Escape turns the success scene back to the menu.
				Key(h);
				Assert.Equal(ShopWndControll.Sence.MENU, s.m_NowSence);
			}
			Assert.Equal(35, GData.PlayerParams.m_nHeroLimit);

			// no points left: the shop refuses before asking
			h.Tap("ShopWnd(Clone)", "FenceExpand");
			Assert.Equal("You cannot pay for this.", Comp<CommonAskWnd>("CommonAskWnd(Clone)").m_Text.text);
			Assert.Null(Engine.Find("CommonYesNoWnd(Clone)"));
			Key(h);
			Assert.Null(Engine.Find("CommonAskWnd(Clone)"));
			// Thirty frames pass and the server's hero limit is still 35, so no expand request
			// arrived.
			h.Frame(30);
			Assert.Equal(35, h.Player.m_Data.heroLimit);
		}
	}

	[Fact]
	public void DrawsPayAndShowTheHeroes()
	{
		using (GameHarness h = new GameHarness())
		{
			MainScreenControll m = h.Login(p => { p.m_Data.flag = ~0u; p.m_Data.reputation = 300; p.m_Data.freePoint = 50; });
			CloseMonthLogin(h, m);
			Tab(h, m, "DrawOnClick", W.DRAW);
			// One reputation draw: 300 - 200 leaves 100 and one hero is added, and the draw
			// animation plays mus05.
			h.Tap("DrawWnd(Clone)", "ReputationDraw");
			h.Tap("DrawWnd(Clone)", "DrawOne");
			Assert.True(h.RunUntil(() => DrawAnimeControl.g_Instance != null, 300));
			Assert.Equal("mus05", Music());
			Assert.Equal(4, h.Player.m_Heros.Count);
			Assert.Equal(100, h.Player.m_Data.reputation);
			Key(h);
			Assert.Equal(DrawWndControl.Scene.DRAW, m.m_DrawWndControl.m_NowScene);
			Assert.Equal("mus08", Music());
			// 100 reputation cannot pay for another 200, so the draw is refused with a message.
			h.Tap("DrawWnd(Clone)", "DrawOne");
			Assert.Equal("You cannot pay for this.", Comp<CommonAskWnd>("CommonAskWnd(Clone)").m_Text.text);
			h.Tap("CommonAskWnd(Clone)", "OnOK");
			Key(h);
			h.Tap("DrawWnd(Clone)", "PointDraw");
			// Ten point draws at 5 points each spend the 50 free points, so the label shows 0,
			// with 10 heroes in the animation and 14 in all.
			h.Tap("DrawWnd(Clone)", "DrawTen");
			Assert.True(h.RunUntil(() => DrawAnimeControl.g_Instance != null, 300));
			Assert.Equal(10, DrawAnimeControl.g_Instance.transform.childCount);
			Assert.Equal(14, GData.PlayerParams.m_Heros.Count);
			Assert.Equal("0", m.m_MainPoint.text);
		}
	}

	[Fact]
	public void StageFlowFromTheMapThroughBattleResultAndDialog()
	{
		using (GameHarness h = new GameHarness())
		{
			MainScreenControll m = h.Login(p =>
			{
				p.m_Data.flag = ~0u;
				// With 101 and 102 cleared, 103 is listed on the map.
				p.m_PointRecords.Add(101, new DB_POINT_RECORD { point = 101, count = 1 });
				p.m_PointRecords.Add(102, new DB_POINT_RECORD { point = 102, count = 1 });
			});
			CloseMonthLogin(h, m);
			Assert.Equal("mus08", Music());
			Tab(h, m, "VestigesOnClick", W.VESTIGES);
			h.Tap("VestigesWnd(Clone)", "OnSelect", "1");
			Assert.Equal("103 Ruin Heart AP 5", Comp<UILabel>("103").text);
			// an award the badge has not counted: BattleStart counts it
			GData.PlayerParams.m_Awards.Add(new M2C_DB_AWARD_DATA());
			h.Tap("VestigesWnd(Clone)", "OnSelect", "103");
			Assert.True(h.RunUntil(() => m.m_NowWnd == W.BATTLE && m.m_BattleWnd != null, 300));
			h.Frame(2);
			Assert.Equal("1", m.m_NewAward.text);
			Assert.Equal(103u, m.m_BattleWnd.m_PointData.id);
			Assert.Equal("Ruin Heart", m.m_BattleWnd.m_Stage.text);
			// Entering costs AP 5: 20 - 5 = 15.
			Assert.Equal("15/20", m.m_MainEnergy.text);
			Assert.False(m.m_VestigesWndControll.gameObject.activeSelf);
			Assert.Equal("mus02", Music());

			h.Tap("BattleWnd(Clone)", "Finish");
			Assert.True(h.RunUntil(() => CalculationWnd.g_Instance != null, 300));
			h.Frame();
			Assert.True(m.m_BattleWnd == null);
			Assert.Equal("WIN", CalculationWnd.g_Instance.m_Result.text);
			Assert.Equal("mus03", Music());
			// The win adds 100 crystals to the 3000.
			Assert.Equal("3100", m.m_MainCystal.text);

			h.Tap("CalculationWnd(Clone)", "Close");
			Assert.Equal("We made it.", DialogWnd.g_Instance.m_Text.text);
			Assert.Equal("mus04", Music());
			// After the result closes, the screen is back on vestiges, 103's record is at 1 with a
			// CLEAR tag, and the stage dialog plays.
			Assert.Equal(W.VESTIGES, m.m_NowWnd);
			Assert.Equal(1, GData.PlayerParams.m_PointRecords[103].count);
			Assert.Equal("103 Ruin Heart AP 5 CLEAR", Comp<UILabel>("103").text);
			h.Tap("DialogWnd(Clone)", "Next");
			Assert.Equal("Rest now.", DialogWnd.g_Instance.m_Text.text);
			h.Tap("DialogWnd(Clone)", "Next");
			Assert.Null(DialogWnd.g_Instance);
			Assert.Equal("mus08", Music());
			Assert.True(m.m_VestigesWndControll.gameObject.activeSelf);

			// back asks to give up; that is a lost result with no record
			h.Tap("VestigesWnd(Clone)", "OnSelect", "101");
			Assert.True(h.RunUntil(() => m.m_BattleWnd != null, 300));
			h.Frame();
			// Escape during battle asks to give up; OK gives LOSE, and 101's record stays at 1.
			Key(h);
			h.Tap("CommonYesNoWnd(Clone)", "OnOK");
			Assert.True(h.RunUntil(() => CalculationWnd.g_Instance != null, 300));
			Assert.Equal("LOSE", CalculationWnd.g_Instance.m_Result.text);
			Assert.Equal("mus06", Music());
			h.Tap("CalculationWnd(Clone)", "Close");
			Assert.Equal(1, h.Player.m_PointRecords[101].count);

			// not enough energy: refused here, no battle asked
			m = h.Login(p => { p.m_Data.flag = ~0u; p.SetEnergy(4, DateTime.Now); });
			Tab(h, m, "VestigesOnClick", W.VESTIGES);
			h.Tap("VestigesWnd(Clone)", "OnSelect", "1");
			// With 4 energy, stage 101 is refused before any packet is queued.
			Engine.Find("VestigesWnd(Clone)").SendMessage("OnSelect", "101");
			Assert.Empty(Queued());
			Assert.Equal("Not enough energy.", Comp<CommonAskWnd>("CommonAskWnd(Clone)").m_Text.text);
		}
	}

	[Fact]
	public void MusicSwitchTurnsTheMusicOff()
	{
		using (GameHarness h = new GameHarness())
		{
			MainScreenControll m = h.Login(p => p.m_Data.flag = ~0u);
			Tab(h, m, "SetOnClick", W.SET);
			Assert.Equal("Music ON", m.m_SetWndControll.m_Music.text);
			// Switching off stops playback, so Music() returns null; switching on again resumes
			// mus08.
			h.Tap("SetWnd(Clone)", "Music");
			Assert.Equal("Music OFF", m.m_SetWndControll.m_Music.text);
			Assert.Null(Music());
			h.Tap("SetWnd(Clone)", "Music");
			Assert.Equal("mus08", Music());
		}
	}
}
