/*
 * Runs the hero window: a menu plus five sub-screens chosen by a Scene value. Open takes
 * m_NextScene as the current scene, resets it to LIST and toggles the built-in widgets. For
 * strengthen, team organizing and the book, it instantiates a prefab under this object, and those
 * child screens call Open again to come back. The item and sale lists are built into CommonList
 * pages, and their server actions end in ItemResponse or SellHerosResponse, which rebuild the list
 * if it is still shown and refresh the player.
 */
using UnityEngine;
using System.Collections.Generic;
using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// The hero window. Its menu (LIST) opens strengthen, hero sale, the item list, team organizing and
/// the hero book; m_NextScene, set before Open, opens one of them directly.
/// </summary>
public class HeroWndControl : MonoBehaviour
{
    public enum Scene
    {
        LIST,
        SELL,
        COMBINE,
        ITEMLIST,
        ORGANIZE,
        BOOK
    }
    [HideInInspector]
    public MainScreenControll m_MainScreenControll;
    [HideInInspector]
    public Scene m_NowScene = Scene.LIST;
    [HideInInspector]
    public Scene m_NextScene = Scene.LIST;

    public UILabel m_Menu;
    public CommonList m_ItemList;
    public ItemMsgControl m_ItemMsg;
    public CommonList m_SellList;
    public UILabel m_SellMoney;

    private HeroCombineControl m_HeroCombineControl;
    private HeroOrganizeControl m_HeroOrganizeControl;
    private AdventurerBook m_AdventurerBook;
    private List<DB_HERO_DATA> m_SellHeros = new List<DB_HERO_DATA>();
    private List<HeroSet> m_SellSets = new List<HeroSet>();

    public void Open()
    {
        m_NowScene = m_NextScene;
        // Reset right away, so any later Open that nobody prepared shows the menu; this is how
        // child screens and back return to LIST.
        m_NextScene = Scene.LIST;
        // Only the menu label, the sale money and the item and sale lists live in this object; the
        // other scenes bring their own prefab.
        m_Menu.gameObject.SetActive(m_NowScene == Scene.LIST);
        m_SellMoney.gameObject.SetActive(m_NowScene == Scene.SELL);
        m_ItemList.gameObject.SetActive(m_NowScene == Scene.ITEMLIST);
        m_SellList.gameObject.SetActive(m_NowScene == Scene.SELL);
        m_ItemMsg.gameObject.SetActive(false);
        switch (m_NowScene)
        {
        case Scene.COMBINE:
            m_HeroCombineControl = CreateCombine();
            m_HeroCombineControl.m_HeroWndControl = this;
            m_HeroCombineControl.Open();
            break;
        case Scene.ITEMLIST:
            ItemLoad();
            break;
        case Scene.SELL:
            SellLoad();
            break;
        case Scene.ORGANIZE:
            m_HeroOrganizeControl = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/HeroOrganize")) as GameObject).GetComponent<HeroOrganizeControl>();
            m_HeroOrganizeControl.transform.parent = transform;
            m_HeroOrganizeControl.m_HeroWndControl = this;
            m_HeroOrganizeControl.Open();
            break;
        case Scene.BOOK:
            m_AdventurerBook = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/AdventurerBook")) as GameObject).GetComponent<AdventurerBook>();
            m_AdventurerBook.transform.parent = transform;
            m_AdventurerBook.m_HeroWndControl = this;
            m_AdventurerBook.Open();
            break;
        default:
            break;
        }
        m_MainScreenControll.TransparentMark.SetActive(false);
    }

    /// <summary>
    /// The strengthen screen, also made by team organizing.
    /// </summary>
    public HeroCombineControl CreateCombine()
    {
        HeroCombineControl pCombine = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/HeroCombine")) as GameObject).GetComponent<HeroCombineControl>();
        // Parented here so that it is destroyed with the hero window; each caller wires the back
        // reference it needs.
        pCombine.transform.parent = transform;
        return pCombine;
    }

    void MenuClick(string pScene)
    {
        if (m_NowScene != Scene.LIST) { return; }
        // pScene must be a Scene member name such as SELL, since Enum.Parse throws on any other
        // text; only the menu accepts clicks.
        m_NextScene = (Scene)System.Enum.Parse(typeof(Scene), pScene);
        Open();
    }

    public void TouchBack()
    {
        // The strengthen screen opened from the menu takes back first, whatever m_NowScene says.
        if (m_HeroCombineControl != null)
        {
            m_HeroCombineControl.TouchBack();
            return;
        }
        switch (m_NowScene)
        {
        case Scene.LIST:
            m_MainScreenControll.CallLeave("NewsWnd");
            break;
        case Scene.ORGANIZE:
            m_HeroOrganizeControl.TouchBack();
            break;
        case Scene.BOOK:
            m_AdventurerBook.TouchBack();
            break;
        case Scene.ITEMLIST:
            // An open item popup closes first; otherwise Open, with m_NextScene at LIST, returns
            // to the menu.
            if (m_ItemMsg.gameObject.activeSelf)
                ItemMsgClose();
            else
                Open();
            break;
        default:
            // SELL, and COMBINE after its screen is gone, return to the menu the same way.
            Open();
            break;
        }
    }

    public void ChangeScene(string pNextWnd)
    {
        if (m_HeroCombineControl != null)
            m_HeroCombineControl.ChangeScene(pNextWnd);
        else if (m_HeroOrganizeControl != null && m_NowScene == Scene.ORGANIZE)
            m_HeroOrganizeControl.ChangeScene(pNextWnd);
        else
            StartCoroutine(VestigesWndControll.Leave(pNextWnd));
    }

    ////////////////////////////////ITEMLIST////////////////////////////////

    /// <summary>
    /// A cell per item; stackable items once per kind, showing the owned total.
    /// </summary>
    private void ItemLoad()
    {
        List<DB_ITEM_DATA> Items = new List<DB_ITEM_DATA>();
        List<uint> Stacks = new List<uint>();
        foreach (DB_ITEM_DATA Item in GData.PlayerParams.m_Items.Values)
        {
            // A stackable kind is listed once, by its first entry; items without table data are
            // skipped.
            if (Item.ItemData == null || (Item.ItemData.IsStack && Stacks.Contains(Item.ItemID))) { continue; }
            Stacks.Add(Item.ItemID);
            Items.Add(Item);
        }
        // Twenty cells fit on a page (four rows of five): 21 items give 2 pages, and item 20 lands
        // at the top left of the second page, x = (5 + 0) * 140 = 700.
        m_ItemList.LoadData((Items.Count + 19) / 20);
        m_ItemList.DragPanelRecordPos = m_ItemList.PanelStartPosition;
        // LoadData already updated the dots, but before the grid moved back to the first page, so
        // they are checked again.
        m_ItemList.checkPageBtn();
        Object pPrefab = Resources.Load("THSGUIEx/HeroWnd/ItemSet");
        for (int i = 0; i < Items.Count; ++i)
        {
            ItemSet pItemSet = (Instantiate(pPrefab) as GameObject).GetComponent<ItemSet>();
            pItemSet.transform.parent = m_ItemList.m_Grid;
            pItemSet.transform.localPosition = CommonList.GetPosition(i, 4);
            pItemSet.Center = pItemSet.transform.localPosition;
            pItemSet.m_ClickFunc = ItemClick;
            pItemSet.m_DragFunc = m_ItemList.Drag;
            pItemSet.m_ReleaseFunc = m_ItemList.Release;
            pItemSet.SetData(Items[i]);
        }
    }

    private void ItemClick(DB_ITEM_DATA Item, ItemSet NowItem)
    {
        m_ItemMsg.gameObject.SetActive(true);
        m_ItemMsg.SetData(Item);
        m_ItemMsg.m_Sell = ItemSell;
        m_ItemMsg.m_Use = ItemUse;
        // The delegates are reassigned on every open, so the popup acts on this window.
        m_ItemMsg.m_Cancel = ItemMsgClose;
    }

    private void ItemMsgClose()
    {
        m_ItemMsg.gameObject.SetActive(false);
    }

    private void ItemSell(DB_ITEM_DATA Item)
    {
        C2M_SellItem Protocol = new C2M_SellItem();
        Protocol.UniqID = Item.UniqID;
        NetworkTask.PostPacket(Protocol, this);
        // The popup closes at once; the list itself is rebuilt only in ItemResponse.
        ItemMsgClose();
    }

    private void ItemUse(DB_ITEM_DATA Item)
    {
        C2M_UseItem Protocol = new C2M_UseItem();
        Protocol.UniqID = Item.UniqID;
        NetworkTask.PostPacket(Protocol, this);
        ItemMsgClose();
    }

    public void ItemResponse()
    {
        if (m_NowScene == Scene.ITEMLIST)
            ItemLoad();
        m_MainScreenControll.UpdatePlayer();
    }

    ////////////////////////////////SELL////////////////////////////////

    private void SellLoad()
    {
        m_SellHeros.Clear();
        // Picks are dropped on every load, including the reload after a sale.
        m_SellSets.Clear();
        List<DB_HERO_DATA> Heros = GData.PlayerParams.GetHeroList();
        m_SellList.LoadData((Heros.Count + 19) / 20);
        m_SellList.DragPanelRecordPos = m_SellList.PanelStartPosition;
        m_SellList.checkPageBtn();
        Object pPrefab = Resources.Load("THSGUIEx/HeroWnd/Hero");
        for (int i = 0; i < Heros.Count; ++i)
        {
            HeroSet pHeroSet = (Instantiate(pPrefab) as GameObject).GetComponent<HeroSet>();
            pHeroSet.transform.parent = m_SellList.m_Grid;
            pHeroSet.transform.localPosition = CommonList.GetPosition(i, 4);
            pHeroSet.Center = pHeroSet.transform.localPosition;
            // With SellFilter set, the mark on each cell comes from the filter alone, and a marked
            // cell ignores clicks.
            pHeroSet.m_FilterFunc = SellFilter;
            pHeroSet.m_ClickFunc = SellClick;
            pHeroSet.m_DragFunc = m_SellList.Drag;
            pHeroSet.m_ReleaseFunc = m_SellList.Release;
            pHeroSet.SetData(Heros[i]);
            m_SellSets.Add(pHeroSet);
        }
        SellCal();
    }

    /// <summary>
    /// Team, locked and exploring heroes cannot be sold.
    /// </summary>
    private bool SellFilter(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        // Checked in the order organize, lock, explore, so a locked team member shows the team
        // text 498; zero means the hero can be sold.
        uint uString = Hero.IsOrganize() ? 498u : (Hero.IsLock() ? 449u : (Hero.IsExplore() ? 479u : 0u));
        // Also writes the mark text, which is empty for a hero that can be sold.
        NowHero.m_MarkMsg.text = (uString != 0) ? _GAMEDATA_<uint, _STRINGDATA_>.GetData(uString).pString : string.Empty;
        return uString != 0;
    }

    private void SellClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        if (NowHero.m_SelectNumber > 0)
        {
            int nSelectNum = NowHero.m_SelectNumber;
            // Pick numbers are list positions plus one: with picks 1, 2 and 3, removing 2 drops
            // index 1, and the third cell is renumbered to 2.
            m_SellHeros.RemoveAt(nSelectNum - 1);
            NowHero.SetSelect(false, 0);
            foreach (HeroSet pHeroSet in m_SellSets)
            {
                if (pHeroSet.m_SelectNumber > nSelectNum)
                    pHeroSet.SetSelect(true, pHeroSet.m_SelectNumber - 1);
            }
        }
        else
        {
            m_SellHeros.Add(Hero);
            NowHero.SetSelect(true, m_SellHeros.Count);
        }
        SellCal();
    }

    /// <summary>
    /// A hero sells for what it would cost as one food: its money value times its level.
    /// </summary>
    private void SellCal()
    {
        long lMoney = 0;
        foreach (DB_HERO_DATA Hero in m_SellHeros)
        {
            // Sums GetNeedMoney(1) over the picks; the label reads owned heroes / hero limit,
            // followed by that sum.
            lMoney += Hero.GetNeedMoney(1);
        }
        m_SellMoney.text = string.Format("{0}/{1}  {2}", GData.PlayerParams.m_Heros.Count, GData.PlayerParams.m_nHeroLimit, lMoney);
    }

    void SellEnter()
    {
        if (m_SellHeros.Count == 0) { return; }
        C2M_SellHeros Protocol = new C2M_SellHeros();
        // Unique ids are sent in pick order; an empty pick list sends nothing.
        Protocol.Heros = new long[m_SellHeros.Count];
        for (int i = 0; i < m_SellHeros.Count; ++i)
        {
            Protocol.Heros[i] = m_SellHeros[i].uniqID;
        }
        NetworkTask.PostPacket(Protocol, this);
    }

    public void SellHerosResponse()
    {
        // Reloading also clears the picks, so heroes just sold do not stay picked.
        if (m_NowScene == Scene.SELL)
            SellLoad();
        m_MainScreenControll.UpdatePlayer();
    }
}
