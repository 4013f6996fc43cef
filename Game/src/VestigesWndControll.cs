/*
 * Runs the exploration window as three scenes: Menu, Island and Map. OnSelect takes a tapped row's
 * id and checks it against the current scene, the player's level and cleared stages. It then
 * creates the island or map child prefab, or in Map hands the id to the stage list. TouchBack
 * steps back one scene, destroying the child and rebuilding the menu. BattleStart hides this
 * window during a battle, BattleOver shows the result window, and CalculationOver brings this
 * window back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Exploration window. The menu lists the _VESTIGESDATA_ rows of group 0; an island row (id from
/// ISLAND on) opens the island's own group, any other row its stage map. A tap on a row is
/// OnSelect(id), routed by the scene.
/// </summary>
public class VestigesWndControll : MonoBehaviour
{
    /// <summary>
    /// The current scene. OnSelect and TouchBack both switch on it, so it must match which child
    /// object exists.
    /// </summary>
    public enum Scene
    {
        Menu,
        Island,
        Map
    }
    [HideInInspector]
    public MainScreenControll m_MainScreenControll;
    [HideInInspector]
    public VestigesMapControll m_VestigesMapControll;
    [HideInInspector]
    public VestigesIslandControl m_VestigesIslandControl;
    public Scene m_NowScene = Scene.Menu;
    public GameObject m_Menu;
    public UILabel m_Award;
    /// <summary>
    /// Once set, ChangeScene ignores further calls.
    /// </summary>
    private bool m_MenuLock;
    /// <summary>
    /// Menu labels are reused across Open calls. A new label is made only when there are more rows
    /// than labels, so reopening the menu only rewrites the text.
    /// </summary>
    private List<UILabel> m_Rows = new List<UILabel>();

    public void Open()
    {
        m_NowScene = Scene.Menu;
        m_Menu.SetActive(true);
        List<_VESTIGESDATA_> Datas = _VESTIGESDATA_.GetDegressDataList(0);
        for (int i = 0; i < Datas.Count; i++)
        {
            if (m_Rows.Count <= i)
                m_Rows.Add(AddRow(m_Menu.transform, Datas[i].id, string.Empty));
            m_Rows[i].text = Datas[i].id + " " + Datas[i].pVestigesName + (IsOpen(Datas[i]) ? string.Empty : " (LOCK)");
        }
        UpdateAwards();
        m_MainScreenControll.TransparentMark.SetActive(false);
    }

    public static UILabel AddRow(Transform Parent, object ID, string pText)
    {
        UILabel Row = new GameObject(ID.ToString()).AddComponent<UILabel>();
        Row.transform.parent = Parent;
        // Stacks rows 100 units apart by their place among the parent's children: the first child
        // sits at 0 and the third at -200. Any other children of the parent push the rows down
        // too.
        Row.transform.localPosition = new Vector3(0, -100 * (Parent.childCount - 1), 0);
        Row.text = ID + " " + pText;
        return Row;
    }

    public static bool IsOpen(_VESTIGESDATA_ Data)
    {
        // A row is open only if the player's level is high enough and every nonzero stage in
        // uOpenPoint is cleared. Zero entries are ignored, so an empty list checks the level
        // alone.
        if (GData.PlayerParams.m_cLevel < Data.uOpenLevel)
            return false;
        foreach (uint uPoint in Data.uOpenPoint)
        {
            if (uPoint != 0 && !GData.PlayerParams.m_PointRecords.ContainsKey(uPoint))
                return false;
        }
        return true;
    }

    void OnSelect(string pID)
    {
        // AddRow names each row's GameObject after its id, so this reads the id back. A name that
        // isn't a number makes uint.Parse throw.
        uint uID = uint.Parse(pID);
        _VESTIGESDATA_ Data = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(uID);
        switch (m_NowScene)
        {
            case Scene.Menu:
                // Only open rows of group 0 react here. Ids from ISLAND upward open an island;
                // lower ids open a stage map directly.
                if (Data == null || Data.uGroup != 0 || !IsOpen(Data))
                    return;
                m_Menu.SetActive(false);
                if (uID >= _VESTIGESDATA_.ISLAND)
                {
                    m_VestigesIslandControl = Create<VestigesIslandControl>("VestigesIsland", transform);
                    m_VestigesIslandControl.Open(Data);
                    m_NowScene = Scene.Island;
                }
                else
                {
                    m_VestigesMapControll = Create<VestigesMapControll>("VestigesMap", transform);
                    m_VestigesMapControll.Open(Data);
                    m_NowScene = Scene.Map;
                }
                break;
            case Scene.Island:
                // The row must belong to the open island's group and be open.
                if (Data == null || Data.uGroup != m_VestigesIslandControl.m_Data.id || !IsOpen(Data))
                    return;
                m_VestigesIslandControl.OpenMap(Data);
                m_NowScene = Scene.Map;
                break;
            case Scene.Map:
                // In Map the id is a stage id. It is passed to the stage list, which does its own
                // open and energy checks.
                PointControll().SelectPoint(uID);
                break;
        }
    }

    public static T Create<T>(string pName, Transform Parent) where T : Component
    {
        GameObject Obj = Instantiate(Resources.Load("THSGUIEx/VestigesWnd/" + pName)) as GameObject;
        Obj.transform.parent = Parent;
        return Obj.GetComponent<T>();
    }

    private VestigesPointControll PointControll()
    {
        // A map opened from the menu hangs off this window; a map opened from an island hangs off
        // the island.
        if (m_VestigesMapControll != null)
            return m_VestigesMapControll.m_VestigesPointControll;
        return m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll;
    }

    public void UpdateAwards()
    {
        m_Award.text = "AWARD " + (GData.PlayerParams.GetAllAwardCount() + GData.PlayerParams.GetExploreEnd());
    }

    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.Map:
                // A map inside an island returns to the island's list; a map opened from the menu
                // returns to the menu.
                if (m_VestigesIslandControl != null)
                {
                    m_VestigesIslandControl.CloseMap();
                    m_NowScene = Scene.Island;
                }
                else
                {
                    Destroy(m_VestigesMapControll.gameObject);
                    m_VestigesMapControll = null;
                    Open();
                }
                break;
            case Scene.Island:
                Destroy(m_VestigesIslandControl.gameObject);
                m_VestigesIslandControl = null;
                Open();
                break;
            default:
                // Going back from the menu leaves this window for NewsWnd.
                m_MainScreenControll.CallLeave("NewsWnd");
                break;
        }
    }

    public void ChangeScene(string pNextWnd)
    {
        if (m_MenuLock)
            return;
        m_MenuLock = true;
        StartCoroutine(Leave(pNextWnd));
    }

    /// <summary>
    /// A window's leave: the open window goes, then the next one is made.
    /// </summary>
    public static IEnumerator Leave(string pNextWnd)
    {
        // Defers the swap to the end of the frame, so the code that asked to leave finishes before
        // its window is destroyed.
        yield return new WaitForEndOfFrame();
        MainScreenControll.g_Instance.DestroyNowWnd();
        MainScreenControll.g_Instance.LoadNextWnd(pNextWnd);
    }

    /// <summary>
    /// The stage asked by the point list was created: the battle window takes the screen while
    /// this window waits hidden for the result.
    /// </summary>
    public void BattleStart()
    {
        // Hidden, not destroyed, so the current scene and its children are still in place when
        // CalculationOver shows the window again.
        gameObject.SetActive(false);
        m_MainScreenControll.m_IsBattle = true;
        m_MainScreenControll.LoadNextWnd("BattleWnd");
        // Set after LoadNextWnd, relying on it to have filled m_BattleWnd. The stage is the one
        // SelectPoint stored in m_uBattlePoint.
        m_MainScreenControll.m_BattleWnd.m_PointData = _GAMEDATA_<uint, _POINTDATA_>.GetData(m_MainScreenControll.m_uBattlePoint);
    }

    public void BattleOver(M2C_BattleResult Protocol)
    {
        m_MainScreenControll.m_IsWin = Protocol.bWin;
        if (m_MainScreenControll.m_BattleWnd != null)
        {
            Destroy(m_MainScreenControll.m_BattleWnd.gameObject);
        }
        // The result window is parented to the main panel, not to this hidden window, so it stays
        // visible.
        CalculationWnd pWnd = (Instantiate(Resources.Load("THSGUIEx/CalculationWnd/CalculationWnd")) as GameObject).GetComponent<CalculationWnd>();
        pWnd.transform.parent = GData.m_MainPanel.transform;
        pWnd.Open(Protocol);
        m_MainScreenControll.OnMusic();
    }

    public void CalculationOver(uint PointID)
    {
        // Ends the battle state and shows this window again in the scene it was in before the
        // battle.
        m_MainScreenControll.m_IsBattle = false;
        gameObject.SetActive(true);
        m_MainScreenControll.TransparentMark.SetActive(false);
    }
}
