/*
 * Runs the hero draw screen as three scenes: a menu, a draw page for one draw type, and the result
 * animation. Open picks the first scene from m_NextWnd and then clears it. m_cType, set by
 * OpenDraw, is both the offset of the page's text id and the price row. Draw checks the balance
 * locally before posting C2M_DrawCard; the answer arrives in DrawCardResponse, and AnimeOver,
 * called by the animation when it closes, returns to the draw page.
 */
using UnityEngine;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Hero draws: reputation (FREE_DRAW), point and special. The cost of one draw is _PRICEDATA_ row
/// 1 (reputation), 2 or 3 (points); ten cost ten times that. The drawn heroes show in DrawAnime.
/// </summary>
public class DrawWndControl : MonoBehaviour
{
    public enum Scene
    {
        MENU,
        DRAW,
        ANIME
    }
    [HideInInspector]
    public MainScreenControll m_MainScreenControll;
    public Scene m_NowScene = Scene.MENU;
    [HideInInspector]
    public string m_NextWnd = string.Empty;
    public GameObject m_Menu;
    public UILabel m_Draw;
    private byte m_cType;
    private bool m_MenuLock;

    /// <summary>
    /// Any other value, including empty, opens the menu; clearing m_NextWnd afterwards makes the
    /// next Open default to the menu.
    /// </summary>
    public void Open()
    {
        switch (m_NextWnd)
        {
            case "REPUTATION_DRAW":
                OpenDraw(_DRAWCARDDATA_.FREE_DRAW);
                break;
            case "POINT_DRAW":
                OpenDraw(_DRAWCARDDATA_.POINT_DRAW);
                break;
            case "SPECAIL_DRAW":
                OpenDraw(_DRAWCARDDATA_.SPECIAL_DRAW);
                break;
            default:
                Menu();
                break;
        }
        m_NextWnd = string.Empty;
        m_MainScreenControll.TransparentMark.SetActive(false);
    }

    private void Menu()
    {
        m_NowScene = Scene.MENU;
        m_Menu.SetActive(true);
        m_Draw.gameObject.SetActive(false);
    }

    void ReputationDraw()
    {
        OpenDraw(_DRAWCARDDATA_.FREE_DRAW);
    }

    void PointDraw()
    {
        OpenDraw(_DRAWCARDDATA_.POINT_DRAW);
    }

    void SpecialDraw()
    {
        OpenDraw(_DRAWCARDDATA_.SPECIAL_DRAW);
    }

    private void OpenDraw(int nType)
    {
        m_cType = (byte)nType;
        m_NowScene = Scene.DRAW;
        m_Menu.SetActive(false);
        m_Draw.gameObject.SetActive(true);
        // The text id is 3020 plus the draw type, and its format receives the price of a single
        // draw.
        m_Draw.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(3020u + m_cType).pString, GetCost(1));
    }

    private int GetCost(int nCount)
    {
        _PRICEDATA_ Price = _GAMEDATA_<uint, _PRICEDATA_>.GetData(m_cType);
        // Reputation draws use the row's Reputation, the others its Point; for example, a Point of
        // 300 makes ten draws cost 3000.
        return nCount * (m_cType == _DRAWCARDDATA_.FREE_DRAW ? Price.Reputation : Price.Point);
    }

    void DrawOne()
    {
        Draw(1);
    }

    void DrawTen()
    {
        Draw(10);
    }

    private void Draw(byte cCount)
    {
        // Ignored outside the draw page, so buttons pressed during the animation post nothing.
        if (m_NowScene != Scene.DRAW)
            return;
        // Point draws can be paid with regular and free points together, so both are added.
        int nHave = (m_cType == _DRAWCARDDATA_.FREE_DRAW) ? GData.PlayerParams.GetReputation() : GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint();
        // When the balance is too low, a notice whose buttons just close it is shown, and no
        // packet is sent.
        if (nHave < GetCost(cCount))
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3011).pString, null, null);
            return;
        }
        C2M_DrawCard Protocol = new C2M_DrawCard();
        Protocol.type = m_cType;
        Protocol.count = cCount;
        NetworkTask.PostPacket(Protocol, this);
    }

    public void DrawCardResponse(M2C_DrawCard Protocol)
    {
        // A non-zero result changes nothing, and the page stays on DRAW.
        if (Protocol.result != 0)
            return;
        DrawAnimeControl Anime = (Instantiate(Resources.Load("THSGUIEx/DrawWnd/DrawAnime")) as GameObject).GetComponent<DrawAnimeControl>();
        Anime.transform.parent = GData.m_MainPanel.transform;
        Anime.m_DrawWndControl = this;
        Anime.Open(Protocol.heros);
        m_NowScene = Scene.ANIME;
        m_MainScreenControll.UpdatePlayer();
        m_MainScreenControll.OnMusic();
    }

    public void AnimeOver()
    {
        m_NowScene = Scene.DRAW;
    }

    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.ANIME:
                DrawAnimeControl.g_Instance.Close();
                break;
            case Scene.DRAW:
                Menu();
                break;
            default:
                m_MainScreenControll.CallLeave("NewsWnd");
                break;
        }
    }

    public void ChangeScene(string pNextWnd)
    {
        if (m_MenuLock)
            return;
        // Never cleared here, so only the first ChangeScene of this window starts a leave.
        m_MenuLock = true;
        if (DrawAnimeControl.g_Instance != null)
        {
            // The animation sits under the main panel, not under this window, so it is closed
            // before leaving.
            DrawAnimeControl.g_Instance.Close();
        }
        StartCoroutine(VestigesWndControll.Leave(pNextWnd));
    }
}
