/*
 * Drives the hero window end to end through GameHarness, one harness per test, disposed when the
 * test ends. Each test builds the server's player in the Login setup callback by adding heroes and
 * items and setting every bit of its flag word. It then opens the hero window from the main screen
 * and imitates input: taps go in by SendMessage and Back by an Escape key press, each followed by
 * fixed frames and a check that the engine logged no errors. Assertions read both the client's
 * GData.PlayerParams and the server's Player, so a passing test shows that a change reached the
 * server and its reply reached the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;
using Xunit;

public class HeroTests
{
	/// <summary>
	/// Fetches the text of a string-table entry by id, so expected labels come from the same table
	/// the game formats them from.
	/// </summary>
	static string Str(uint n) => _GAMEDATA_<uint, _STRINGDATA_>.GetData(n).pString;

	static DB_HERO_DATA Add(Player p, uint id, byte level = 1, byte flag = 0)
	{
		// The record is keyed by its own uniqID in the player's heroes. The flag is assigned after
		// creation, so it replaces whatever CreateHero set.
		DB_HERO_DATA x = DB_HERO_DATA.CreateHero(id, level, p.m_lLoginID);
		x.flag = flag;
		p.m_Heros.Add(x.uniqID, x);
		return x;
	}

	static DB_ITEM_DATA AddItem(Player p, uint id)
	{
		// The unique id puts the login id above bit 24 and the running item count below it. For
		// example, login id 1 with two items already held gives 16777216 + 100 + 2 = 16777318. Ids
		// stay distinct within one setup as long as nothing is removed between adds.
		DB_ITEM_DATA x = new DB_ITEM_DATA { UniqID = (p.m_lLoginID << 24) + 100 + p.m_Items.Count, ItemID = id, Count = 1 };
		p.m_Items.Add(x.UniqID, x);
		return x;
	}

	static void Tap(GameHarness h, Component c, string method, object arg = null)
	{
		// Unlike the harness's Tap, this sends to the component's own object without checking that
		// it is visible, and passes arg even when it is null. After the single frame, any error
		// the engine recorded fails the test with all errors joined one per line.
		c.gameObject.SendMessage(method, arg);
		h.Frame();
		Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
	}

	static void Back(GameHarness h, int n = 10)
	{
		// The n frames, 10 by default, let the screen's transition finish before the caller
		// asserts. A smaller n is passed where a test checks a state halfway through an animation.
		Input.PressKey(KeyCode.Escape);
		h.Frame(n);
		Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
	}

	static HeroWndControl Open(GameHarness h, MainScreenControll m, MainScreenControll.NextWnd n = MainScreenControll.NextWnd.NONE)
	{
		// Dismisses the monthly-login popup if it appears within 300 frames. When it does not
		// appear, the full 300-frame wait is spent before going on.
		if (h.RunUntil(() => m.m_MonthLoginControl != null, 300))
			m.m_MonthLoginControl.TouchBack();
		// Picks the sub-screen the hero window opens on. As the tests show, NONE gives the list,
		// HEROCOMBINE gives the combine hero list, ITEMSELL gives the item list and HEROSELL gives
		// the sale list.
		m.m_NextWnd = n;
		m.HeroOnClick();
		// The window counts as ready only once it exists and the main screen's TransparentMark is
		// hidden again. The ten extra frames let its contents lay out.
		Assert.True(h.RunUntil(() => m.m_HeroWndControl != null && !m.TransparentMark.activeSelf, 300));
		h.Frame(10);
		return m.m_HeroWndControl;
	}

	/// <summary>
	/// Single throws when no cell or more than one cell matches, so the lookup also asserts that
	/// the hero shows exactly once. Disabled cells are skipped, so a hero counts only when it sits
	/// in an enabled cell.
	/// </summary>
	static HeroSet Cell(CommonList l, long uniq) =>
		l.m_Grid.GetComponentsInChildren<HeroSet>(true).Single(x => x.enabled && x.m_HeroData != null && x.m_HeroData.uniqID == uniq);

	/// <summary>
	/// Passing true includes inactive cells, so the counts include hidden and not-expanded slots.
	/// </summary>
	static HeroSet[] Cells(Transform t) => t.GetComponentsInChildren<HeroSet>(true);

	/// <summary>
	/// Returns the client's first hero with this table id. The tests use it for the heroes a new
	/// account starts with, ids 1, 2 and 3 here.
	/// </summary>
	static DB_HERO_DATA Hero(GameHarness h, uint id) => GData.PlayerParams.m_Heros.Values.First(x => x.heroID == id);

	[Fact]
	public void CombineFromTheMenuPicksFoodsAndPlaysTheServersGain()
	{
		using (GameHarness h = new GameHarness())
		{
			// The heroes added here are 11 food copies of hero 6, one locked hero 4 and one
			// exploring hero 5. Together with the account's three starting heroes, the list holds
			// the 16 counted below.
			List<DB_HERO_DATA> pFoods = new List<DB_HERO_DATA>();
			DB_HERO_DATA pLock = null, pExplore = null;
			MainScreenControll m = h.Login(p =>
			{
				p.m_Data.flag = ~0u;
				pLock = Add(p, 4, 1, DB_HERO_DATA.FLAG_LOCK);
				pExplore = Add(p, 5, 1, DB_HERO_DATA.FLAG_EXPLORE);
				for (int i = 0; i < 11; i++)
					pFoods.Add(Add(p, 6));
			});
			HeroWndControl w = Open(h, m);
			Assert.Equal(HeroWndControl.Scene.LIST, w.m_NowScene);
			Tap(h, w, "MenuClick", "COMBINE");
			h.Frame(10);
			HeroCombineControl c = w.GetComponentInChildren<HeroCombineControl>();
			Assert.Equal(HeroWndControl.Scene.COMBINE, w.m_NowScene);

			// 16 heroes, limit 30: two pages of 20 (16 heroes, 14 empty, 10 not expanded), the first in view
			HeroSet[] pCells = Cells(c.m_MainHeroCommonList.m_Grid);
			Assert.Equal(40, pCells.Length);
			Assert.Equal(16, pCells.Count(x => x.m_HeroData != null));
			// Only the first page's 20 cells are enabled, and all 16 heroes sit there, so Cell
			// finds every one of them.
			Assert.Equal(20, pCells.Count(x => x.enabled));
			Assert.Equal(10, pCells.Count(x => x.m_HeroPhoto.spriteName == "NotExpand"));
			Assert.Equal(2, c.m_MainHeroCommonList.m_PointGrid.childCount);

			// a tap opens the popup, Enter the combine screen, the food cell the food list
			DB_HERO_DATA pTarget = Hero(h, 2), pLeader = Hero(h, 1);
			Tap(h, Cell(c.m_MainHeroCommonList, pTarget.uniqID), "OnClick");
			Assert.Equal(HeroCombineControl.Scene.MAINHERO_MSG, c.m_NowScene);
			Assert.Equal("Borin", c.m_HeroMsgControl.m_Name.text);
			Tap(h, c.m_HeroMsgControl, "Enter");
			h.Frame(10);
			Assert.Equal(HeroCombineControl.Scene.COMBINE, c.m_NowScene);
			// The combine button's collider stays off until food has been confirmed; after
			// FoodEnter it is checked to be on again.
			Assert.False(c.m_EnterBoxCollider.enabled);
			Tap(h, c, "IntoFood");
			h.Frame(10);
			Assert.Equal(HeroCombineControl.Scene.FOODHERO, c.m_NowScene);

			// team, locked, exploring and the target itself are refused, each with its mark
			CommonList f = c.m_FoodHeroCommonList;
			// Each tuple pairs a hero that must be refused with the string id its mark must show.
			// A tap on a refused cell leaves its select number at 0.
			foreach (var r in new[] { (pLeader, 498u), (pLock, 449u), (pExplore, 479u), (pTarget, 467u) })
			{
				HeroSet k = Cell(f, r.Item1.uniqID);
				Assert.True(k.m_Mark.activeSelf);
				Assert.Equal(Str(r.Item2), k.m_MarkMsg.text);
				Tap(h, k, "OnClick");
				Assert.Equal(0, k.m_SelectNumber);
			}
			// picking stops at 10; then every other cell is marked
			for (int i = 0; i < 11; i++)
				Tap(h, Cell(f, pFoods[i].uniqID), "OnClick");
			// Picks are numbered 1 to 10 in the order they were tapped.
			Assert.Equal(Enumerable.Range(1, 10), pFoods.Take(10).Select(x => Cell(f, x.uniqID).m_SelectNumber));
			Assert.Equal(0, Cell(f, pFoods[10].uniqID).m_SelectNumber);
			Assert.True(Cell(f, pFoods[10].uniqID).m_Mark.activeSelf);
			// Hero 3 was never a candidate for refusal, yet its cell is marked as well, which
			// shows that the cap blocks every unpicked cell.
			Assert.True(Cell(f, Hero(h, 3).uniqID).m_Mark.activeSelf);
			// deselecting number 3 renumbers the later picks
			Tap(h, Cell(f, pFoods[2].uniqID), "OnClick");
			// Deselecting the third pick sets it to 0 and moves picks 4 to 10 down to 3 to 9. With
			// only nine picked, the cap no longer blocks the eleventh cell, so its mark clears.
			Assert.Equal(new[] { 1, 2, 0, 3, 4, 5, 6, 7, 8, 9, 0 }, pFoods.Select(x => Cell(f, x.uniqID).m_SelectNumber));
			Assert.False(Cell(f, pFoods[10].uniqID).m_Mark.activeSelf);

			// 9 foods of another element: 20 exp each; money 10 x level 1 x 9
			Assert.Equal(string.Format(Str(436), 180), c.m_FoodGetExp.text);
			Assert.Equal(string.Format(Str(435), 90), c.m_FoodNeedMoney.text);
			Tap(h, c, "FoodEnter");
			h.Frame(10);
			Assert.Equal(HeroCombineControl.Scene.COMBINE, c.m_NowScene);
			Assert.Equal(9, c.m_CombineHeroSets.Count(x => x.gameObject.activeSelf));
			// After FoodEnter the combine screen shows the same 180 exp and 90 money, formatted
			// through different string entries.
			Assert.Equal(string.Format(Str(445), 180), c.m_GetExpLabel.text);
			Assert.Equal(string.Format(Str(448), 90), c.m_NeedMoneyLabel.text);
			Assert.True(c.m_EnterBoxCollider.enabled);

			// the server's gain picks the tier, then the exp counts up through the levels
			Tap(h, c, "CombineHero");
			// The loading overlay appears in the same frame as the request, before any reply
			// arrives. The wait that follows lasts until the exp animation starts.
			Assert.True(NowLoading.g_Instance != null);
			Assert.True(h.RunUntil(() => c.m_ExpRunning, 300));
			DB_HERO_DATA pNew = GData.PlayerParams.m_Heros[pTarget.uniqID];
			// The gain is new exp minus old exp, which requires the reply to put a new record into
			// m_Heros rather than change pTarget in place. The allowed gains are 180, 270 and 360,
			// which are 1, 1.5 and 2 times the 180 shown before the combine.
			long lGain = pNew.exp - pTarget.exp;
			Assert.Contains(lGain, new[] { 180L, 270L, 360L });
			// The effect clone follows the tier: 360 or more gives par0169, 270 or more gives
			// par0168, and anything lower gives par0167. par0171 appears only from 270 upward.
			Assert.NotNull(Engine.Find(lGain >= 360 ? "par0169(Clone)" : lGain >= 270 ? "par0168(Clone)" : "par0167(Clone)"));
			Assert.Equal(lGain >= 270, Engine.Find("par0171(Clone)") != null);
			Assert.True(h.RunUntil(() => !c.m_ExpRunning, 600));
			// Comparing against FindLevel of the gain alone relies on the target starting with
			// zero exp.
			Assert.Equal(_EXPDATA_.g_HeroExp.FindLevel(lGain), pNew.level);
			Assert.Equal("LV." + pNew.level, c.m_LV.text);
			Assert.Equal(string.Format(Str(443), pNew.exp), c.m_NowExpLabel.text);
			// Money was 3000 at login; the nine foods cost 90, leaving 2910. The item and sale
			// tests show the same starting 3000.
			Assert.Equal(2910, GData.PlayerParams.m_lMoney);
			// Sixteen heroes minus the nine eaten leaves seven.
			Assert.Equal(7, GData.PlayerParams.m_Heros.Count);
			// The server's own player keeps only the unpicked foods, the third and the eleventh.
			Assert.Equal(new[] { pFoods[2], pFoods[10] }, pFoods.Where(x => h.Player.m_Heros.ContainsKey(x.uniqID)));

			// Back to the hero list, reloaded; Back again to the hero window's menu
			Back(h);
			Assert.Equal(HeroCombineControl.Scene.MAINHERO, c.m_NowScene);
			Assert.Equal(7, Cells(c.m_MainHeroCommonList.m_Grid).Count(x => x.m_HeroData != null));
			Back(h);
			// Unity overloads == so that a destroyed component compares equal to null. The combine
			// control has therefore been destroyed, while the hero window stays on its list.
			Assert.True(c == null);
			Assert.Equal(HeroWndControl.Scene.LIST, w.m_NowScene);
			Assert.True(w.m_Menu.gameObject.activeSelf);
		}
	}

	[Fact]
	public void CombineFromTheMainScreenOrdersDetailsAndAsksForMoney()
	{
		using (GameHarness h = new GameHarness())
		{
			DB_HERO_DATA pBig = null;
			// The account gets only 5 money, and hero 6 at level 5 serves as the food that must
			// cost more than that.
			MainScreenControll m = h.Login(p => { p.m_Data.flag = ~0u; p.m_Data.money = 5; pBig = Add(p, 6, 5); });
			HeroWndControl w = Open(h, m, MainScreenControll.NextWnd.HEROCOMBINE);
			HeroCombineControl c = w.GetComponentInChildren<HeroCombineControl>();
			Assert.Equal(HeroCombineControl.Scene.MAINHERO, c.m_NowScene);
			// The window consumes m_NextWnd on opening and resets it to NONE, so a later open is
			// not redirected.
			Assert.Equal(MainScreenControll.NextWnd.NONE, m.m_NextWnd);

			// sort by level: the level 5 hero moves to the first cell
			Tap(h, c, "OrderOpen");
			Assert.Equal(HeroCombineControl.Scene.MAINHERO_ORDER, c.m_NowScene);
			Tap(h, c.m_MainHeroOrder, "OrderClick", 1);
			Assert.Equal(HeroCombineControl.Scene.MAINHERO, c.m_NowScene);
			Assert.False(c.m_MainHeroOrder.gameObject.activeSelf);
			// The first cell is the enabled one whose Center is the zero vector.
			HeroSet pFirst = Cells(c.m_MainHeroCommonList.m_Grid).Single(x => x.enabled && x.Center == Vector3.zero);
			Assert.Equal(pBig.uniqID, pFirst.m_HeroData.uniqID);
			Assert.Equal("OrderOn", c.m_MainHeroOrder.m_Buttons[1].spriteName);

			// a long press opens the detail; Back closes it
			pFirst.gameObject.SendMessage("OnPress", true);
			h.Frame(20);
			Assert.Equal(HeroCombineControl.Scene.MAINHERO, c.m_NowScene);
			h.Frame(40);
			Assert.Equal(HeroCombineControl.Scene.DETAIL, c.m_NowScene);
			// The main camera is switched off while the detail shows and on again after Back.
			Assert.False(GData.m_CameraMain.gameObject.activeSelf);
			Assert.Equal("Fenn", c.m_HeroDetail.m_Name.text);
			// The detail text starts with the HP line, formatted from the hero's computed
			// attributes.
			Assert.StartsWith(string.Format(Str(440), pBig.Attr.nMaxHP), c.m_HeroDetail.m_Text.text);
			Back(h);
			Assert.Equal(HeroCombineControl.Scene.MAINHERO, c.m_NowScene);
			Assert.True(GData.m_CameraMain.gameObject.activeSelf);
			Assert.False(pFirst.m_IsDetail);

			// one food costs 10 x level 1: with 5 the prompt shows and nothing is sent
			DB_HERO_DATA pTarget = Hero(h, 2);
			Tap(h, Cell(c.m_MainHeroCommonList, pTarget.uniqID), "OnClick");
			Tap(h, c.m_HeroMsgControl, "Enter");
			h.Frame(10);
			Tap(h, c, "IntoFood");
			h.Frame(10);
			Tap(h, Cell(c.m_FoodHeroCommonList, pBig.uniqID), "OnClick");
			Tap(h, c, "FoodEnter");
			h.Frame(10);
			Tap(h, c, "CombineHero");
			// The TIP scene, the ask window and the absent loading overlay together show that no
			// request was sent.
			Assert.Equal(HeroCombineControl.Scene.TIP, c.m_NowScene);
			CommonAskWnd pAsk = Engine.Find("CommonAskWnd(Clone)").GetComponent<CommonAskWnd>();
			Assert.Equal(Str(451), pAsk.m_Text.text);
			Assert.True(NowLoading.g_Instance == null);
			Tap(h, pAsk, "OnOK");
			Assert.Equal(HeroCombineControl.Scene.COMBINE, c.m_NowScene);
			// a refusal by the server unlocks the screen
			GData.PlayerParams.m_lMoney = 100;
			Tap(h, c, "CombineHero");
			Assert.True(h.RunUntil(() => NowLoading.g_Instance == null, 300));
			Back(h);
			Assert.Equal(HeroCombineControl.Scene.MAINHERO, c.m_NowScene);

			// a tab leaves the whole hero window
			m.ShopOnClick();
			Assert.True(h.RunUntil(() => m.m_ShopWndControll != null, 100));
			// Switching to the shop destroys the whole hero window, which compares equal to null
			// through Unity's overloaded ==.
			Assert.True(w == null);
		}
	}

	[Fact]
	public void OrganizingOpensCombineAndTheBonusList()
	{
		using (GameHarness h = new GameHarness())
		{
			MainScreenControll m = h.Login(p =>
			{
				p.m_Data.flag = ~0u;
				// Flagging hero 2 as organized puts it on the team next to hero 1, giving the two
				// team cells asserted below.
				p.m_Heros.Values.First(x => x.heroID == 2).flag = DB_HERO_DATA.FLAG_ORGANIZE;
			});
			HeroWndControl w = Open(h, m);
			Tap(h, w, "MenuClick", "ORGANIZE");
			HeroOrganizeControl o = w.GetComponentInChildren<HeroOrganizeControl>();
			Assert.Equal(HeroWndControl.Scene.ORGANIZE, w.m_NowScene);
			Assert.Equal(2, Cells(o.m_TeamGrid).Length);

			// a member opens combine for it; Back returns to organizing
			Tap(h, Cells(o.m_TeamGrid)[1], "OnClick");
			h.Frame(10);
			HeroCombineControl c = w.GetComponentInChildren<HeroCombineControl>();
			Assert.Equal(HeroCombineControl.Scene.COMBINE, c.m_NowScene);
			Assert.Equal(Hero(h, 2), c.m_NowSelectHero);
			Assert.False(o.gameObject.activeSelf);
			Assert.False(c.m_MainHeroCommonList.gameObject.activeSelf);
			Back(h);
			Assert.True(c == null);
			Assert.True(o.gameObject.activeSelf);

			// the bonus list: a row per relation, open when the team holds all its heroes
			Tap(h, o, "RelationClick");
			RelationControl r = w.GetComponentInChildren<RelationControl>();
			RelationSet[] pRows = r.m_RelationGrid.GetComponentsInChildren<RelationSet>(true);
			Assert.Equal(4, pRows.Length);
			// The rows start at x = -750 and stand at 0 after 30 frames, one second.
			Assert.Equal(-750f, pRows[0].transform.localPosition.x);
			h.Frame(30);
			Assert.All(pRows, x => Assert.Equal(0f, x.transform.localPosition.x));
			// Only the first relation has all its heroes on the team, so only it shows as open.
			Assert.Equal(new[] { true, false, false, false }, pRows.Select(x => x.m_OpenIcon.activeSelf));
			Assert.Equal(new[] { false, true, true, true }, pRows.Select(x => x.m_NoOpenMark.activeSelf));
			Assert.Equal("Old Friends", pRows[0].m_RelationName.text);
			Assert.Equal("ATK +10% for the team.", pRows[0].m_RelationExplain.text);
			Assert.Equal("hero003", pRows[1].m_Heros[0].spriteName);
			Assert.Equal(new[] { 2, 3, 2, 3 }, pRows.Select(x => x.m_Heros.Count(s => s.gameObject.activeSelf)));
			// Only 3 frames run after Back, so the rows are still sliding out. After 27 more
			// frames the control is destroyed and organizing shows again.
			Back(h, 3);
			Assert.True(pRows[3].transform.localPosition.x < 0f);
			h.Frame(27);
			Assert.True(r == null);
			Assert.True(o.gameObject.activeSelf);
			Assert.Equal(HeroWndControl.Scene.ORGANIZE, w.m_NowScene);

			// a tab leaves from organizing, then from the bonus list, the touch blocker lifted
			m.ShopOnClick();
			// The same leave is then checked from the bonus list, each time waiting until the
			// touch blocker is hidden.
			Assert.True(h.RunUntil(() => m.m_ShopWndControll != null && !m.TransparentMark.activeSelf, 100));
			Assert.True(w == null);
			w = Open(h, m);
			Tap(h, w, "MenuClick", "ORGANIZE");
			Tap(h, w.GetComponentInChildren<HeroOrganizeControl>(), "RelationClick");
			h.Frame(30);
			m.ShopOnClick();
			Assert.True(h.RunUntil(() => m.m_ShopWndControll != null && !m.TransparentMark.activeSelf, 100));
			Assert.True(w == null);
		}
	}

	[Fact]
	public void ItemListShowsSellsAndUsesItems()
	{
		using (GameHarness h = new GameHarness())
		{
			MainScreenControll m = h.Login(p =>
			{
				p.m_Data.flag = ~0u;
				// Two crystals (item 6) stack into one slot showing 2. Together with the potions
				// the account already holds, the grid has four slots: items 1, 4, 5 and 6.
				AddItem(p, 4);
				AddItem(p, 5);
				AddItem(p, 6);
				AddItem(p, 6);
				p.SetEnergy(5, DateTime.Now);
			});
			HeroWndControl w = Open(h, m, MainScreenControll.NextWnd.ITEMSELL);
			Assert.Equal(HeroWndControl.Scene.ITEMLIST, w.m_NowScene);
			// Only active slots are searched. SingleOrDefault returns null once an item is used
			// up.
			Func<uint, ItemSet> Slot = id => w.m_ItemList.m_Grid.GetComponentsInChildren<ItemSet>().SingleOrDefault(x => x.m_ItemData.ItemID == id);
			Assert.Equal(4, w.m_ItemList.m_Grid.GetComponentsInChildren<ItemSet>().Length);
			Assert.Equal("3", Slot(1).m_Count.text);
			Assert.Equal("2", Slot(6).m_Count.text);
			Assert.False(Slot(4).m_Count.gameObject.activeSelf);
			// Opens the item's popup, presses the given button, waits for the loading overlay to
			// clear, and lets one more frame apply the reply.
			Action<uint, string> Do = (id, pBtn) =>
			{
				Tap(h, Slot(id), "OnClick");
				Tap(h, w.m_ItemMsg, pBtn);
				Assert.True(h.RunUntil(() => NowLoading.g_Instance == null, 300));
				h.Frame();
			};

			// the popup shows the item; cancel closes it
			Tap(h, Slot(1), "OnClick");
			Assert.True(w.m_ItemMsg.gameObject.activeSelf);
			Assert.Equal("Potion", w.m_ItemMsg.m_MsgName.text);
			Assert.Equal("Restores 10 energy.", w.m_ItemMsg.m_MsgComment.text);
			Assert.Equal("item001", w.m_ItemMsg.m_MsgIcon.spriteName);
			Tap(h, w.m_ItemMsg, "Cancel");
			Assert.False(w.m_ItemMsg.gameObject.activeSelf);

			// sell a crystal for 500
			Do(6, "ItemSell");
			Assert.Equal("1", Slot(6).m_Count.text);
			// A crystal sells for 500: 3000 + 500 = 3500.
			Assert.Equal(3500, GData.PlayerParams.m_lMoney);

			// a potion restores 10 energy; the card becomes its hero
			Do(1, "UseItem");
			Assert.Equal("2", Slot(1).m_Count.text);
			// Energy was set to 5 at login, so one potion gives 5 + 10 = 15.
			Assert.Equal(15, GData.PlayerParams.GetEnergy());
			Do(5, "UseItem");
			// Item 5 is used up, so its slot is gone, and a second hero 3 now exists.
			Assert.Null(Slot(5));
			Assert.Equal(2, GData.PlayerParams.m_Heros.Values.Count(x => x.heroID == 3));

			// after a long press opened the detail, the next press and release is a plain release
			int nPress = 0, nRelease = 0;
			Slot(4).m_PressFunc = (d, s) => nPress++;
			Slot(4).m_ReleaseFunc = () => nRelease++;
			Tap(h, Slot(4), "OnPress", true);
			h.Frame(100);
			Tap(h, Slot(4), "OnRelease");
			Tap(h, Slot(4), "OnPress", true);
			Tap(h, Slot(4), "OnRelease");
			h.Frame(100);
			// The first press held for 100 frames fires the press callback once. Across both press
			// and release pairs, the release callback fires only once, and the second, short press
			// does not fire the press callback.
			Assert.Equal(new[] { 1, 1 }, new[] { nPress, nRelease });

			Back(h);
			// Back from the item list returns to the hero list.
			Assert.Equal(HeroWndControl.Scene.LIST, w.m_NowScene);
		}
	}

	[Fact]
	public void HeroSaleRefusesTheTeamAndPaysPerLevel()
	{
		using (GameHarness h = new GameHarness())
		{
			DB_HERO_DATA a = null, b = null;
			// Hero 9 at level 3 and hero 6 at level 2 are added to the three starting heroes,
			// giving the five sale cells.
			MainScreenControll m = h.Login(p => { p.m_Data.flag = ~0u; a = Add(p, 9, 3); b = Add(p, 6, 2); });
			HeroWndControl w = Open(h, m, MainScreenControll.NextWnd.HEROSELL);
			Assert.Equal(HeroWndControl.Scene.SELL, w.m_NowScene);
			HeroSet[] pCells = Cells(w.m_SellList.m_Grid);
			Assert.Equal(5, pCells.Length);
			HeroSet pLeader = pCells.Single(x => x.m_HeroData.IsOrganize());
			Tap(h, pLeader, "OnClick");
			Assert.Equal(0, pLeader.m_SelectNumber);
			Assert.Equal(Str(498), pLeader.m_MarkMsg.text);
			Tap(h, pCells.Single(x => x.m_HeroData.uniqID == a.uniqID), "OnClick");
			Tap(h, pCells.Single(x => x.m_HeroData.uniqID == b.uniqID), "OnClick");
			// The two picks are worth 140 in total, and after the sale money is 3000 + 140 = 3140.
			Assert.EndsWith(" 140", w.m_SellMoney.text);
			Tap(h, w, "SellEnter");
			Assert.True(h.RunUntil(() => NowLoading.g_Instance == null, 300));
			h.Frame();
			Assert.Equal(3140, GData.PlayerParams.m_lMoney);
			// Two cells are gone from the list, and the server's player no longer holds hero a.
			Assert.Equal(3, Cells(w.m_SellList.m_Grid).Length);
			Assert.False(h.Player.m_Heros.ContainsKey(a.uniqID));
		}
	}

	[Fact]
	public void MaterialSlotsTakeUnusedCopies()
	{
		using (GameHarness h = new GameHarness())
		{
			DB_ITEM_DATA x = null, y = null;
			DB_HERO_DATA pFree = null;
			// Two copies of item 3, a free hero 7 and a locked hero 8 give the material slots
			// something to choose from.
			h.Login(p => { x = AddItem(p, 3); y = AddItem(p, 3); pFree = Add(p, 7); Add(p, 8, 1, DB_HERO_DATA.FLAG_LOCK); });
			// Builds a bare MaterialSet with its own icon and mark objects instead of a prefab.
			Func<MaterialSet> Slot = () =>
			{
				MaterialSet s = new GameObject("Material").AddComponent<MaterialSet>();
				s.m_Icon = new GameObject("Icon").AddComponent<UISprite>();
				s.m_Mark = new GameObject("Mark");
				return s;
			};
			List<long> pUsed = new List<long>();
			MaterialSet a = Slot(), b = Slot(), c = Slot();
			// Each call returns the unique id of a matching item or hero that is not yet in the
			// used list, or 0 when none is left. In this test, type 1 looks up items and type 2
			// heroes.
			pUsed.Add(a.SetData(3, 1, pUsed));
			pUsed.Add(b.SetData(3, 1, pUsed));
			Assert.Equal(new[] { x.UniqID, y.UniqID }.OrderBy(n => n), pUsed.OrderBy(n => n));
			// Both copies are already in use, so the third slot gets 0 and shows its mark.
			Assert.Equal(0, c.SetData(3, 1, pUsed));
			Assert.True(c.m_Mark.activeSelf);
			Assert.False(a.m_Mark.activeSelf);
			Assert.Equal("item003", a.m_Icon.spriteName);
			Assert.Equal(pFree.uniqID, Slot().SetData(7, 2, pUsed));
			MaterialSet d = Slot();
			// The locked hero 8 is not taken, so the slot stays marked.
			Assert.Equal(0, d.SetData(8, 2, pUsed));
			Assert.True(d.m_Mark.activeSelf);
			MaterialSet e = Slot();
			Assert.Equal(0, e.SetData(999, 1, pUsed));
			// An id the tables do not know hides the slot completely.
			Assert.False(e.gameObject.activeSelf);
			uint uID = 0; byte cType = 0;
			a.m_ClickFunc = (i, t) => { uID = i; cType = t; };
			Tap(h, a, "IconClick");
			// The click callback receives the slot's id and type.
			Assert.Equal((3u, (byte)1), (uID, cType));
		}
	}

	[Fact]
	public void HeroBookShowsTokensPagesAndDetail()
	{
		using (GameHarness h = new GameHarness())
		{
			MainScreenControll m = h.Login(p => p.m_Data.flag = ~0u);
			HeroWndControl w = Open(h, m);
			Tap(h, w, "MenuClick", "BOOK");
			AdventurerBook b = w.GetComponentInChildren<AdventurerBook>();
			AdventurerBookToken[] t = b.m_List.m_Grid.GetComponentsInChildren<AdventurerBookToken>();
			// The first three heroes are owned and show in white; the fourth is unknown and shows
			// a question mark instead.
			Assert.Equal(12, t.Length);
			Assert.Equal("No.1", t[0].m_ADSetNO.text);
			Assert.Equal(new[] { true, true, true, false }, t.Take(4).Select(x => x.m_ADSetHeadPhoto.color == Color.white));
			Assert.Equal(new[] { false, false, false, true }, t.Take(4).Select(x => x.m_Question.gameObject.activeSelf));

			// two pages of 10; the second dot moves there
			PagePoint[] pDots = b.m_List.m_PointGrid.GetComponentsInChildren<PagePoint>();
			Assert.Equal(2, pDots.Length);
			Tap(h, pDots[1], "BtnClick");
			// Choosing the second dot moves the grid to x = -700, so one page is 700 units wide.
			Assert.Equal(-700f, b.m_List.m_Grid.localPosition.x);
			Assert.Equal("PagePointOn", pDots[1].GetComponent<UISprite>().spriteName);
			Assert.Equal("PagePointOff", pDots[0].GetComponent<UISprite>().spriteName);

			// an unknown hero opens nothing, an owned one its detail
			Tap(h, t[3], "BtnClick");
			// A tap on an unknown hero leaves the detail closed.
			Assert.False(b.m_HeroDetail.gameObject.activeSelf);
			Tap(h, t[2], "BtnClick");
			Assert.True(b.m_HeroDetail.gameObject.activeSelf);
			Assert.Equal("Celes", b.m_HeroDetail.m_Name.text);
			Back(h);
			Assert.False(b.m_HeroDetail.gameObject.activeSelf);
			Back(h);
			Assert.True(b == null);
			Assert.Equal(HeroWndControl.Scene.LIST, w.m_NowScene);
			// from the menu Back leaves for the news window
			Back(h);
			Assert.True(w == null);
			// Back from the hero list menu closes the window and brings up the news window.
			Assert.Equal(MainScreenControll.Wnd.NEWS, m.m_NowWnd);
		}
	}
}
