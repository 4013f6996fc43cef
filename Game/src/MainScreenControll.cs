/*
 * Drives the main screen: a top status bar showing the player's resources, badge counters for news
 * and awards, a bottom button row, and one content window at a time loaded from a prefab under
 * THSGUIEx. The bottom buttons call CallLeave, which either lets the open window run its own
 * ChangeScene transition or loads the next prefab at once through LoadNextWnd. LoadNextWnd records
 * the open window in m_NowWnd and its controller field, which TouchBack, CallLeave and
 * DestroyNowWnd then switch on. Server responses reach the open window through forwarding methods,
 * and the instance is published in g_Instance so other code can reach it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TELRELIN.Network;
using TELRELIN.Network.Protocols;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Tasks.Base;

public class MainScreenControll : MonoBehaviour
{
    /// <summary>
    /// Activated by CallLeave whenever a window's own ChangeScene transition is started; Start
    /// deactivates it.
    /// </summary>
    public GameObject TransparentMark;

    /// <summary>
    /// Root object of the most recently instantiated window prefab; each LoadNextWnd call
    /// overwrites it.
    /// </summary>
    private GameObject m_NowWndObj;
    public FriendWndControll m_FriendWndControll;
    public VestigesWndControll m_VestigesWndControll;
    public BattleWnd m_BattleWnd;
    public ShopWndControll m_ShopWndControll;
    public SetWndControll m_SetWndControll;
    public NewsControl m_NewsControl;
    public HeroWndControl m_HeroWndControl;
    public DrawWndControl m_DrawWndControl;
    public MonthLoginControl m_MonthLoginControl;

    public UILabel m_MainName;
    public UILabel m_MainLevel;
    public UILabel m_MainCystal;
    public UILabel m_MainReputation;
    public UILabel m_MainPoint;
    public UILabel m_MainEnergy;
    public UILabel m_MainAddTime;
    public UILabel m_MainNextExp;
    public UILabel m_Marquee;
    public UISprite m_MainEnergyBar;
    public UISprite m_MainExpBar;
    public UISprite m_MainTypeIcon;
    public UISprite m_MainLeaderIcon;
    public UISprite m_MainLeaderTypeIcon;
    public UISprite m_MainLeaderElementIcon;
    public UISprite m_MainLeaderRankFrame;
    public UILabel m_MainLeaderLevel;
    public UILabel m_MainLeaderRank;


    /// <summary>
    /// Set while the quit dialog is on screen so that repeated Escape presses do not stack dialogs;
    /// IsCancle clears it.
    /// </summary>
    private bool m_IsShowTip;

    public bool m_IsBattle;
    public uint m_ActivityBattleID;
    public uint m_uBattlePoint;
    /// <summary>
    /// Real time of the last once-per-second refresh in Update; it uses realtimeSinceStartup, so
    /// changing Time.timeScale does not slow the refresh.
    /// </summary>
    private float m_fRsLastUpdateTime;
    public bool m_IsWin;

    /// <summary>
    /// Server time of the last acknowledged day change; CheckTime compares it against 03:00 of the
    /// current server day.
    /// </summary>
    DateTime m_ChangeTime = new DateTime();
    CommonAskWnd m_ChangeTimeAsk;

    /// <summary>
    /// Award count cached by SetNewAwardIcon; Update adds the current explore-end count to it every
    /// second.
    /// </summary>
    private int m_NowAwardNumber;
    /// <summary>
    /// Width of the experience bar as authored, captured in Awake; later fill ratios multiply this
    /// value rather than the current scale, so repeated updates do not shrink the bar.
    /// </summary>
    private float m_fExpBarStartScale;
    private float m_fEnergyBarStartScale;

    #region 引导相关
    /// <summary>
    /// Identifies which window is open; CallLeave, TouchBack and DestroyNowWnd dispatch on it.
    /// </summary>
    public enum Wnd
    {
        NEWS,
        VESTIGES,
        STORY,
        FRIEND,
        SHOP,
        SET,
        BATTLE,
        HERO,
        DRAW,
        BATTLE_AWARD
    }
    //目前当前打开的窗口
    public Wnd m_NowWnd = Wnd.NEWS;

    /// <summary>
    /// A pending sub-screen for the next HeroWnd or DrawWnd load; LoadNextWnd passes it on and
    /// resets it to NONE.
    /// </summary>
    public enum NextWnd
    {
        NONE,
        HEROSELL,
        HEROCOMBINE,
        ITEMSELL,
        REPUTATION_DRAW,
        POINT_DRAW,
        SPECAIL_DRAW
    }
    public NextWnd m_NextWnd = NextWnd.NONE;


    //存储MainScreen的单件
    public static MainScreenControll g_Instance = null;

    //是否需要现在卸载AssetBundle
    public bool m_bNeedUnloadAssets = false;

    //存储关于新友情点和新邮件的图标个数
    public UILabel m_NewFriend;

    public UISprite m_NewFriendIcon;

    //新奖励的图标相关
    public UILabel m_NewAward;

    public UISprite m_NewAwardIcon;


    #endregion
    /// <summary>
    /// Runs before Start, so the singleton and the bar start scales exist before any window or
    /// response handler can refresh the status bar.
    /// </summary>
    private void Awake()
    {
        g_Instance = this;
        m_fExpBarStartScale = m_MainExpBar.transform.localScale.x;
        m_fEnergyBarStartScale = m_MainEnergyBar.transform.localScale.x;
    }

    /// <summary>
    /// When bit 1 of m_uFlag is clear, only tutorial window 1 is opened and no content window is
    /// loaded. With m_BattleWnd assigned, VestigesWnd is loaded by hand but m_NowWnd is set to
    /// BATTLE, so a later CallLeave falls to its default branch and loads the next window directly.
    /// Otherwise NewsWnd is loaded.
    /// </summary>
    void Start()
    {
        GData.ReleaseTask(TaskType.TitleTask);
        m_fRsLastUpdateTime = Time.realtimeSinceStartup;
        TransparentMark.SetActive(false);
        if ((GData.PlayerParams.m_uFlag & 1) == 0)//教程
        {
            TutorialWnd.CreateTutorialWnd(1);
        }
        else if (m_BattleWnd != null)//关卡战斗
        {
            UnityEngine.Debug.Log("m_BattleWnd");
            m_IsBattle = true;
            m_uBattlePoint = m_BattleWnd.m_PointData.id;
            m_NowWndObj = (GameObject)GameObject.Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VestigesWnd"));
            m_NowWndObj.transform.parent = this.transform;
            m_VestigesWndControll = m_NowWndObj.GetComponent<VestigesWndControll>();
            m_VestigesWndControll.m_MainScreenControll = this;
            m_VestigesWndControll.Open();
            m_NowWnd = Wnd.BATTLE;
        }
        else //首页
        {
            UnityEngine.Debug.Log("NewsWnd");
            LoadNextWnd("NewsWnd");
        }

        //登陆相关协议
        NetworkTask.PostPacket(new C2M_GetAward());
        NetworkTask.PostPacket(new C2M_GetNotifyData());
        NetworkTask.PostPacket(new C2M_SelfMember());
        NetworkTask.PostPacket(new C2M_GetActivity());
        NetworkTask.PostPacket(new C2M_PointRecord());
        NetworkTask.PostPacket(new C2M_AwardRecord());

        //Go Title
        if (Switching.g_Instance != null)
        {
            Switching.g_Instance.StartCoroutine(Switching.g_Instance.Co());
        }

        OnMusic();

        // Taking the current server time here means CheckTime only asks once the 03:00 server
        // boundary is crossed after entering this screen.
        m_ChangeTime = GData.ServerTime;

        CheckMonthLogin();
    }

    /// <summary>
    /// Picks one music source in priority order: a SystemMusic setting of 0 (it defaults to 1)
    /// silences music; otherwise the first active and enabled overlay among CalculationWnd,
    /// DialogWnd, m_BattleWnd and DrawAnimeControl plays its own track, and only when none applies
    /// is the main-screen track played.
    /// </summary>
    public void OnMusic()
    {
        if (PlayerPrefs.GetInt("SystemMusic", 1) == 0)
        {
            NGUITools.PlayMusic(null);
        }
        else if (CalculationWnd.g_Instance != null && CalculationWnd.g_Instance.gameObject.activeInHierarchy && CalculationWnd.g_Instance.enabled)
        {
            CalculationWnd.g_Instance.OnMusic();
        }
        else if (DialogWnd.g_Instance != null && DialogWnd.g_Instance.gameObject.activeInHierarchy && DialogWnd.g_Instance.enabled)
        {
            DialogWnd.g_Instance.OnMusic();
        }
        else if (m_BattleWnd != null && m_BattleWnd.gameObject.activeInHierarchy && m_BattleWnd.enabled)
        {
            m_BattleWnd.OnMusic();
        }
        else if (DrawAnimeControl.g_Instance != null && DrawAnimeControl.g_Instance.gameObject.activeInHierarchy && DrawAnimeControl.g_Instance.enabled)
        {
            DrawAnimeControl.g_Instance.OnMusic();
        }
        else
        {
            NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus08"));
        }
    }
    /// <summary>
    /// The status refresh runs at most once per real second. The Escape handling is skipped while
    /// NowLoading.g_Instance exists; with that instance absent, an open month-login panel takes the
    /// press first, then the current window when bit 1 of m_uFlag is set, and otherwise the quit
    /// dialog.
    /// </summary>
    void Update()
    {
        //一秒增加数值
        if (Time.realtimeSinceStartup - m_fRsLastUpdateTime >= 1)
        {
            // Example: a resume time of 125 gives min 2 and sec 5, shown as 02:05 by the {0:00}
            // formats below.
            int min = (int)(GData.PlayerParams.GetResumeTime() / 60);
            int sec = (int)(GData.PlayerParams.GetResumeTime() % 60);


            m_MainEnergy.text = GData.PlayerParams.GetEnergy().ToString() + "/" + GData.PlayerParams.GetEnergyLimit().ToString();
            // Example: 30 of 50 energy gives 0.6 of the start width; 60 of 50 would give 1.2,
            // which the clamp below limits to the full bar.
            float EnergyBarScale = (float)GData.PlayerParams.GetEnergy() / (float)GData.PlayerParams.GetEnergyLimit();
            if (EnergyBarScale > 1.0f)
            {
                EnergyBarScale = 1.0f;
            }
            m_MainEnergyBar.transform.localScale = new Vector3(m_fEnergyBarStartScale * EnergyBarScale, m_MainEnergyBar.transform.localScale.y, m_MainEnergyBar.transform.localScale.z);
            m_MainAddTime.text = string.Format("{0:00}", min) + ":" + string.Format("{0:00}", sec);

            // Uses the cached m_NowAwardNumber, so the award badge only picks up new awards after
            // SetNewAwardIcon recomputes it; only the explore-end part changes here.
            int NewAward = m_NowAwardNumber + GData.PlayerParams.GetExploreEnd();
            if (NewAward > 0)
            {
                m_NewAward.text = NewAward.ToString();
                m_NewAward.gameObject.SetActive(true);
                m_NewAwardIcon.gameObject.SetActive(true);
            }
            else
            {
                m_NewAward.gameObject.SetActive(false);
                m_NewAwardIcon.gameObject.SetActive(false);
            }

            m_fRsLastUpdateTime = Time.realtimeSinceStartup;
        }

        if (Input.GetKeyDown(KeyCode.Escape) && NowLoading.g_Instance == null)
        {
            if (m_MonthLoginControl != null)
            {
                m_MonthLoginControl.TouchBack();
            }
            else if ((GData.PlayerParams.m_uFlag & 1) != 0)
            {
                TouchBack();
            }
            else
            {
                AppQuit();
            }
        }
    }

    /// <summary>
    /// Opens the yes/no dialog at most once until IsCancle runs; the two string table entries
    /// supply its texts.
    /// </summary>
    public void AppQuit()
    {
        if (!m_IsShowTip)
        {
            m_IsShowTip = true;
            CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1023).pString, IsQuit, IsCancle);
        }
    }
    /// <summary>
    /// Confirming ends the process at once rather than going through Unity's quit sequence.
    /// </summary>
    bool IsQuit()
    {
        Process.GetCurrentProcess().Kill();
        return true;
    }
    bool IsCancle()
    {
        m_IsShowTip = false;
        return true;
    }

    /// <summary>
    /// Forwards the back action to the open window's controller when it exists; a missing
    /// controller makes the press do nothing. STORY and BATTLE_AWARD have no case and open the quit
    /// dialog instead.
    /// </summary>
    void TouchBack()
    {
        switch (m_NowWnd)
        {
            case Wnd.VESTIGES:
                if (m_VestigesWndControll != null)
                {
                    m_VestigesWndControll.TouchBack();
                }
                break;
            case Wnd.HERO:
                if (m_HeroWndControl != null) { m_HeroWndControl.TouchBack(); }
                break;
            case Wnd.FRIEND:
                if (m_FriendWndControll != null)
                {
                    m_FriendWndControll.TouchBack();
                }
                break;
            case Wnd.SHOP:
                if (m_ShopWndControll != null)
                {
                    m_ShopWndControll.TouchBack();
                }
                break;
            case Wnd.SET:
                if (m_SetWndControll != null)
                {
                    m_SetWndControll.TouchBack();
                }
                break;
            case Wnd.BATTLE:
                if (m_BattleWnd != null)
                {
                    m_BattleWnd.TouchBack();
                }
                break;
            case Wnd.NEWS:
                if (m_NewsControl != null) { m_NewsControl.TouchBack(); }
                break;
            case Wnd.DRAW:
                if (m_DrawWndControl != null) { m_DrawWndControl.TouchBack(); }
                break;
            default:
                AppQuit();
                break;
        }
    }
    #region 底部选项按钮相关
    /// <summary>
    /// Each bottom button ignores the press only when its window is already open and showing its
    /// menu scene; any other state starts a transition to that window and then runs the day-change
    /// check.
    /// </summary>
    void VestigesOnClick()
    {
        if (m_NowWnd == Wnd.VESTIGES && m_VestigesWndControll != null && (m_VestigesWndControll.m_NowScene == VestigesWndControll.Scene.Menu))
        {
            return;
        }
        else
        {
            CallLeave("VestigesWnd"); CheckTime();
        }
    }
    public void HeroOnClick()
    {
        if (m_NowWnd == Wnd.HERO && m_HeroWndControl != null && (m_HeroWndControl.m_NowScene == HeroWndControl.Scene.LIST))
        {
            return;
        }
        else
        {
            CallLeave("HeroWnd"); CheckTime();
        }
    }
    public void ShopOnClick()
    {
        if (m_NowWnd == Wnd.SHOP && m_ShopWndControll != null && (m_ShopWndControll.m_NowSence == ShopWndControll.Sence.MENU))
        {
            return;
        }
        else
        {
            CallLeave("ShopWnd"); CheckTime();
        }
    }
    public void DrawOnClick()
    {
        // The inverted form of the sibling handlers: it switches unless DrawWnd is open, its
        // controller exists and it already shows its menu scene.
        if (m_NowWnd != Wnd.DRAW || (m_DrawWndControl == null || m_DrawWndControl.m_NowScene != DrawWndControl.Scene.MENU))
        {
            CallLeave("DrawWnd"); CheckTime();
        }
    }
    void FriendOnClick()
    {
        if (m_NowWnd == Wnd.FRIEND && m_FriendWndControll != null && (m_FriendWndControll.m_NowScene == FriendWndControll.Scene.MENU))
        {
            return;
        }
        else
        {
            CallLeave("FriendWnd"); CheckTime();
        }
    }
    void SetOnClick()
    {
        if (m_NowWnd == Wnd.SET && m_SetWndControll != null && (m_SetWndControll.m_NowScene == SetWndControll.Scene.MENU))
        {
            return;
        }
        else
        {
            CallLeave("SetWnd"); CheckTime();
        }
    }

    /// <summary>
    /// Example: m_ChangeTime at 02:50 and server time at 03:05 on the same day, with no dialog
    /// open, shows the day-change notice. Once ChangeOK moves m_ChangeTime past 03:00, the check is
    /// false until the next day's boundary is crossed. When no notice is shown, the month-login
    /// check runs instead.
    /// </summary>
    void CheckTime()
    {
        if (m_ChangeTimeAsk == null && m_ChangeTime.Ticks < GData.ServerTime.Date.AddHours(3).Ticks && GData.ServerTime.Ticks >= GData.ServerTime.Date.AddHours(3).Ticks)
        {
            // ChangeOK serves as both callbacks, so closing the notice either way acknowledges the
            // day change.
            m_ChangeTimeAsk = CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1060).pString, ChangeOK, ChangeOK);
        }
        else
        {
            CheckMonthLogin();
        }
    }

    /// <summary>
    /// Records the acknowledgement, sends a C2M_NothingToDo packet, and re-runs the month-login
    /// check that CheckTime skipped when it opened the notice.
    /// </summary>
    bool ChangeOK()
    {
        m_ChangeTime = GData.ServerTime;
        NetworkTask.PostPacket(new C2M_NothingToDo());
        CheckMonthLogin();
        return true;
    }
    #endregion
    /// <summary>
    /// 离开当前窗口并切换到下一个窗口
    /// </summary>
    public void CallLeave(string NextWnd)
    {
        switch (m_NowWnd)
        {
            case Wnd.VESTIGES:
                if (m_VestigesWndControll != null)
                {
                    m_VestigesWndControll.ChangeScene(NextWnd);
                    TransparentMark.SetActive(true);
                }
                else
                {
                    LoadNextWnd(NextWnd);
                }
                break;
            case Wnd.HERO:
                if (m_HeroWndControl != null) { m_HeroWndControl.ChangeScene(NextWnd); TransparentMark.SetActive(true); }
                else
                {
                    LoadNextWnd(NextWnd);
                }
                break;
            case Wnd.SHOP:
                if (m_ShopWndControll != null)
                {
                    m_ShopWndControll.ChangeScene(NextWnd);
                    TransparentMark.SetActive(true);
                }
                else
                {
                    LoadNextWnd(NextWnd);
                }
                break;
            case Wnd.DRAW:
                if (m_DrawWndControl != null) { m_DrawWndControl.ChangeScene(NextWnd); TransparentMark.SetActive(true); }
                else
                {
                    LoadNextWnd(NextWnd);
                }
                break;
            case Wnd.FRIEND:
                if (m_FriendWndControll != null)
                {
                    m_FriendWndControll.ChangeScene(NextWnd);
                    TransparentMark.SetActive(true);
                }
                else
                {
                    LoadNextWnd(NextWnd);
                }
                break;
            case Wnd.SET:
                if (m_SetWndControll != null)
                {
                    m_SetWndControll.ChangeScene(NextWnd);
                    TransparentMark.SetActive(true);
                }
                else
                {
                    LoadNextWnd(NextWnd);
                }
                break;
            case Wnd.NEWS:
                if (m_NewsControl != null) { m_NewsControl.ChangeScene(NextWnd); TransparentMark.SetActive(true); }
                else
                {
                    LoadNextWnd(NextWnd);
                }
                break;
            default:
                LoadNextWnd(NextWnd);
                break;
        }
    }

    /// <summary>
    /// 销毁当前的窗口的Prefanb
    /// </summary>
    public void DestroyNowWnd()
    {
        switch (m_NowWnd)
        {
            case Wnd.VESTIGES:
                if (m_VestigesWndControll != null) { Destroy(m_VestigesWndControll.gameObject); }
                break;
            case Wnd.FRIEND:
                if (m_FriendWndControll != null) { Destroy(m_FriendWndControll.gameObject); }
                break;
            case Wnd.SHOP:
                if (m_ShopWndControll != null) { Destroy(m_ShopWndControll.gameObject); }
                break;
            case Wnd.SET:
                if (m_SetWndControll != null) { Destroy(m_SetWndControll.gameObject); }
                break;
            case Wnd.NEWS:
                if (m_NewsControl != null) { Destroy(m_NewsControl.gameObject); }
                break;
            case Wnd.HERO:
                if (m_HeroWndControl != null) { Destroy(m_HeroWndControl.gameObject); }
                break;
            case Wnd.DRAW:
                if (m_DrawWndControl != null) { Destroy(m_DrawWndControl.gameObject); }
                break;
            default:
                break;
        }

        //这里才需要真的Destroy掉，然后Unload掉资源与AssetBundle，然后强制垃圾回收
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Example: "HeroWnd" loads THSGUIEx/HeroWnd/HeroWnd and parents it under this object. A name
    /// without a case still gets instantiated and parented, but m_NowWnd and every controller field
    /// keep their old values. Tutorial checks here require bit 1 of m_uFlag to be set plus the
    /// window's own bit to be clear.
    /// </summary>
    public void LoadNextWnd(string WndName)
    {
        //先读取Prefab
        m_NowWndObj = (GameObject)GameObject.Instantiate(Resources.Load("THSGUIEx/" + WndName + "/" + WndName));
        m_NowWndObj.transform.parent = this.transform;

        switch (WndName)
        {
            case "VestigesWnd":
                if ((GData.PlayerParams.m_uFlag & 1) != 0 && (GData.PlayerParams.m_uFlag & 2) == 0) //遗迹教程
                {
                    TutorialWnd.CreateTutorialWnd(2);
                }
                m_NowWnd = Wnd.VESTIGES;
                m_VestigesWndControll = m_NowWndObj.GetComponent<VestigesWndControll>();
                m_VestigesWndControll.m_MainScreenControll = this;
                m_VestigesWndControll.Open();
                break;
            case "HeroWnd":
                // The HeroWnd tutorial is skipped while a sub-screen request is pending, so a jump
                // straight to sell, combine or item list is not interrupted by it.
                if ((GData.PlayerParams.m_uFlag & 1) != 0 && (GData.PlayerParams.m_uFlag & 4) == 0 && m_NextWnd == NextWnd.NONE) //雇员教程
                {
                    TutorialWnd.CreateTutorialWnd(4);
                }
                m_NowWnd = Wnd.HERO;
                m_HeroWndControl = m_NowWndObj.GetComponent<HeroWndControl>();
                m_HeroWndControl.m_MainScreenControll = this;
                // Every path through this switch resets m_NextWnd, so a pending draw request is
                // dropped if HeroWnd is loaded first.
                if (m_NextWnd != NextWnd.NONE)
                {
                    switch (m_NextWnd)
                    {
                        case NextWnd.HEROSELL:
                            m_HeroWndControl.m_NextScene = HeroWndControl.Scene.SELL;
                            m_NextWnd = NextWnd.NONE;
                            break;
                        case NextWnd.HEROCOMBINE:
                            m_HeroWndControl.m_NextScene = HeroWndControl.Scene.COMBINE;
                            m_NextWnd = NextWnd.NONE;
                            break;
                        case NextWnd.ITEMSELL:
                            m_HeroWndControl.m_NextScene = HeroWndControl.Scene.ITEMLIST;
                            m_NextWnd = NextWnd.NONE;
                            break;
                        default:
                            m_NextWnd = NextWnd.NONE;
                            break;
                    }
                }
                m_HeroWndControl.Open();
                break;
            case "ShopWnd":
                // Read before the checks so the MyCardTutorial preference, defaulting to 0, can
                // trigger tutorial 10 when the shop tutorial bit is already set.
                int tutorial = PlayerPrefs.GetInt("MyCardTutorial", 0);
                // With bit 8 clear, the shop tutorial chosen depends on g_bMyCard, MyCardIsOpen
                // and g_bGooglePlay: 9 when all three hold, 11 when g_bMyCard holds without
                // g_bGooglePlay, and 8 in every other case.
                if ((GData.PlayerParams.m_uFlag & 1) != 0 && (GData.PlayerParams.m_uFlag & 8) == 0) //神殿教程
                {
                    if (GData.g_bMyCard && GData.PlayerParams.MyCardIsOpen() && GData.g_bGooglePlay)
                    {
                        TutorialWnd.CreateTutorialWnd(9);
                    }
                    else if (GData.g_bMyCard && !GData.g_bGooglePlay)
                    {
                        TutorialWnd.CreateTutorialWnd(11);
                    }
                    else
                    {
                        TutorialWnd.CreateTutorialWnd(8);
                    }
                }
                else if (GData.g_bMyCard && GData.PlayerParams.MyCardIsOpen() && tutorial == 0)
                {
                    TutorialWnd.CreateTutorialWnd(10);
                }

                m_NowWnd = Wnd.SHOP;
                // Unlike most other windows, the shop controller is neither given this screen nor
                // opened here.
                m_ShopWndControll = m_NowWndObj.GetComponent<ShopWndControll>();
                break;
            case "DrawWnd":
                m_NowWnd = Wnd.DRAW;
                m_DrawWndControl = m_NowWndObj.GetComponent<DrawWndControl>();
                m_DrawWndControl.m_MainScreenControll = this;
                // Translates the pending enum into the string that DrawWndControl reads, and
                // resets the request on every path.
                if (m_NextWnd != NextWnd.NONE)
                {
                    switch (m_NextWnd)
                    {
                        case NextWnd.REPUTATION_DRAW:
                            m_DrawWndControl.m_NextWnd = "REPUTATION_DRAW";
                            m_NextWnd = NextWnd.NONE;
                            break;
                        case NextWnd.POINT_DRAW:
                            m_DrawWndControl.m_NextWnd = "POINT_DRAW";
                            m_NextWnd = NextWnd.NONE;
                            break;
                        case NextWnd.SPECAIL_DRAW:
                            m_DrawWndControl.m_NextWnd = "SPECAIL_DRAW";
                            m_NextWnd = NextWnd.NONE;
                            break;
                        default:
                            m_NextWnd = NextWnd.NONE;
                            break;
                    }
                }
                m_DrawWndControl.Open();
                break;
            case "FriendWnd":
                if ((GData.PlayerParams.m_uFlag & 1) != 0 && (GData.PlayerParams.m_uFlag & 16) == 0)//友情点教程
                {
                    TutorialWnd.CreateTutorialWnd(16);
                }

                m_NowWnd = Wnd.FRIEND;
                m_FriendWndControll = m_NowWndObj.GetComponent<FriendWndControll>();
                //重新赋值，主要是点友情点的地方，返回很特别
                m_FriendWndControll.m_MainScreenControll = this;
                m_FriendWndControll.Open();
                break;
            case "SetWnd":
                if ((GData.PlayerParams.m_uFlag & 1) != 0 && (GData.PlayerParams.m_uFlag & 32) == 0)/*询问宣传信息*/
                {
                    M2C_DB_GOVERNMENT_DATA data;
                    // Tutorial 32 needs a government entry under key 2 whose uPic is not 1; a
                    // missing entry leads to tutorial 33.
                    if (GData.PlayerParams.m_GovernmentList.TryGetValue(2, out data) && data.uPic != 1)
                    {
                        TutorialWnd.CreateTutorialWnd(32);
                    }
                    else
                    {
                        TutorialWnd.CreateTutorialWnd(33);
                    }
                }

                m_NowWnd = Wnd.SET;
                m_SetWndControll = m_NowWndObj.GetComponent<SetWndControll>();
                break;
            case "BattleWnd":
                m_NowWnd = Wnd.BATTLE;
                m_BattleWnd = m_NowWndObj.GetComponent<BattleWnd>();
                break;
            case "NewsWnd":
                m_NowWnd = Wnd.NEWS;
                m_NewsControl = m_NowWndObj.GetComponent<NewsControl>();
                m_NewsControl.m_MainScreenControll = this;
                m_NewsControl.Open();
                break;
            default:
                break;
        }
        // A one-shot request: the flag is cleared before unloading, so only the first window
        // loaded after it is set pays the unload and collection cost.
        if (m_bNeedUnloadAssets)
        {
            m_bNeedUnloadAssets = false;
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
    /// <summary>
    /// 更新上方的状态栏
    /// </summary>
    public void LoadSelfData()
    {
        m_MainName.text = GData.PlayerParams.m_pName;
        m_MainLevel.text = GData.PlayerParams.m_cLevel.ToString();
        // The displayed points are the sum of regular and free points.
        m_MainPoint.text = (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint()).ToString();
        m_MainEnergy.text = GData.PlayerParams.GetEnergy().ToString() + "/" + GData.PlayerParams.GetEnergyLimit().ToString();
        m_MainCystal.text = GData.PlayerParams.m_lMoney.ToString();
        m_MainReputation.text = GData.PlayerParams.GetReputation().ToString();
        // Shows how much experience is still needed, the upper level boundary minus the current
        // experience.
        m_MainNextExp.text = "NEXT " + (GData.PlayerParams.m_lExpHigherBoundary - GData.PlayerParams.m_lExp).ToString();
        m_MainTypeIcon.atlas = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
        m_MainTypeIcon.spriteName = _HERODATA_.GetHeroType(GData.PlayerParams.m_cType);
        m_MainTypeIcon.MakePixelPerfect();

        M2C_DB_GOVERNMENT_DATA data;
        // The marquee shows the government entry stored under key 1 and is blanked when there is
        // none.
        if (GData.PlayerParams.m_GovernmentList.TryGetValue(1, out data))
        {
            m_Marquee.text = data.content;
        }
        else
        {
            m_Marquee.text = string.Empty;
        }

        float ExpBarScale = 0;
        // The fill ratio is progress within the current level. Example: lower boundary 100, upper
        // 200 and experience 150 give 0.5, so the bar is drawn at half its start width. Values
        // above 1 are clamped; nothing limits values below 0.
        ExpBarScale = (float)(GData.PlayerParams.m_lExp - GData.PlayerParams.m_lExpLowerBoundary) / (float)(GData.PlayerParams.m_lExpHigherBoundary - GData.PlayerParams.m_lExpLowerBoundary);
        if (ExpBarScale > 1.0f)
        {
            ExpBarScale = 1.0f;
        }
        m_MainExpBar.transform.localScale = new Vector3(m_fExpBarStartScale * ExpBarScale, m_MainExpBar.transform.localScale.y, m_MainExpBar.transform.localScale.z);

        float EnergyBarScale = (float)GData.PlayerParams.GetEnergy() / (float)GData.PlayerParams.GetEnergyLimit();
        if (EnergyBarScale > 1.0f)
        {
            EnergyBarScale = 1.0f;
        }
        m_MainEnergyBar.transform.localScale = new Vector3(m_fEnergyBarStartScale * EnergyBarScale, m_MainEnergyBar.transform.localScale.y, m_MainEnergyBar.transform.localScale.z);
        m_MainCystal.text = GData.PlayerParams.m_lMoney.ToString();

        // Runs after m_MainTypeIcon's atlas is set above, because SetLeaderIcon copies that atlas
        // onto the leader's type icon.
        SetLeaderIcon();
    }

    /// <summary>
    /// Looks up the hero whose id is m_lLeader. When that hero is missing, or has no HeroData, only
    /// the portrait is hidden; the level, rank and the other leader sprites keep their previous
    /// contents.
    /// </summary>
    public void SetLeaderIcon()
    {
        long key = GData.PlayerParams.m_lLeader;
        DB_HERO_DATA HeroData;
        if (GData.PlayerParams.m_Heros.TryGetValue(key, out HeroData))
        {
            if (HeroData.HeroData != null)
            {
                // A level at or above the hero's limit shows LV MAX, otherwise LV. followed by the
                // level.
                m_MainLeaderLevel.text = (HeroData.level >= HeroData.GetLevelLimit()) ? "LV MAX" : "LV." + HeroData.level.ToString();
                m_MainLeaderRank.text = HeroData.rank.ToString();
                m_MainLeaderIcon.gameObject.SetActive(true);
                m_MainLeaderIcon.atlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
                m_MainLeaderIcon.spriteName = HeroData.HeroData.pSprite;
                m_MainLeaderIcon.MakePixelPerfect();
                // Reuses the atlas of the player type icon, so calling this method alone depends
                // on that atlas having been set earlier.
                m_MainLeaderTypeIcon.atlas = m_MainTypeIcon.atlas;
                m_MainLeaderTypeIcon.spriteName = _HERODATA_.GetHeroType(HeroData.type);
                m_MainLeaderTypeIcon.MakePixelPerfect();
                m_MainLeaderElementIcon.atlas = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
                m_MainLeaderElementIcon.spriteName = _HERODATA_.GetHeroElement(HeroData.element);
                m_MainLeaderElementIcon.MakePixelPerfect();
                // The rank frame is drawn from the same atlas just loaded for the portrait.
                m_MainLeaderRankFrame.atlas = m_MainLeaderIcon.atlas;
                m_MainLeaderRankFrame.spriteName = _HERODATA_.GetHeroRankFrame(HeroData.rank);
                m_MainLeaderRankFrame.MakePixelPerfect();
            }
            else
            {
                m_MainLeaderIcon.gameObject.SetActive(false);
            }
        }
        else
        {
            m_MainLeaderIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 更新玩家资料
    /// </summary>
    public void UpdatePlayer()
    {
        m_MainLevel.text = GData.PlayerParams.m_cLevel.ToString();
        m_MainPoint.text = (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint()).ToString();
        m_MainEnergy.text = GData.PlayerParams.GetEnergy().ToString() + "/" + GData.PlayerParams.GetEnergyLimit().ToString();
        m_MainCystal.text = GData.PlayerParams.m_lMoney.ToString();
        m_MainReputation.text = GData.PlayerParams.GetReputation().ToString();
        m_MainNextExp.text = "NEXT " + (GData.PlayerParams.m_lExpHigherBoundary - GData.PlayerParams.m_lExp).ToString();

        M2C_DB_GOVERNMENT_DATA data;
        if (GData.PlayerParams.m_GovernmentList.TryGetValue(1, out data))
        {
            m_Marquee.text = data.content;
        }
        else
        {
            m_Marquee.text = string.Empty;
        }

        float ExpBarScale = 0;
        ExpBarScale = (float)(GData.PlayerParams.m_lExp - GData.PlayerParams.m_lExpLowerBoundary) / (float)(GData.PlayerParams.m_lExpHigherBoundary - GData.PlayerParams.m_lExpLowerBoundary);
        if (ExpBarScale > 1.0f)
        {
            ExpBarScale = 1.0f;
        }
        m_MainExpBar.transform.localScale = new Vector3(m_fExpBarStartScale * ExpBarScale, m_MainExpBar.transform.localScale.y, m_MainExpBar.transform.localScale.z);

        float EnergyBarScale = (float)GData.PlayerParams.GetEnergy() / (float)GData.PlayerParams.GetEnergyLimit();
        if (EnergyBarScale > 1.0f)
        {
            EnergyBarScale = 1.0f;
        }
        m_MainEnergyBar.transform.localScale = new Vector3(m_fEnergyBarStartScale * EnergyBarScale, m_MainEnergyBar.transform.localScale.y, m_MainEnergyBar.transform.localScale.z);
    }

    /// <summary>
    /// 计算新邮件和友情点的个数
    /// </summary>
    public void SetNewsIcon()
    {
        //友情点的个数
        int NewsNum = GData.PlayerParams.m_CheckFriendList.Count;
        foreach (M2C_DB_FRIEND_DATA Friend in GData.PlayerParams.m_Friends.Values)
        {
            if (Friend.lUniqueID > GData.PlayerParams.m_lFriendNumber)
            {
                NewsNum++;
            }
        }
        //邮件的个数
        foreach (M2C_DB_MAIL_DATA Mail in GData.PlayerParams.m_Mails.Values)
        {
            if (!Mail.IsRead())
            {
                NewsNum++;
            }
        }
        if (NewsNum > 0)
        {
            m_NewFriend.text = NewsNum.ToString();
            m_NewFriend.gameObject.SetActive(true);
            m_NewFriendIcon.gameObject.SetActive(true);
        }
        else
        {
            m_NewFriend.gameObject.SetActive(false);
            m_NewFriendIcon.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 计算新的奖励个数
    /// </summary>
    public void SetNewAwardIcon()
    {
        // CalAward runs first so GetAllAwardCount reflects the current data; the result is cached
        // for the once-per-second refresh in Update.
        GData.PlayerParams.CalAward();
        m_NowAwardNumber = GData.PlayerParams.GetAllAwardCount();
        int NewAward = m_NowAwardNumber + GData.PlayerParams.GetExploreEnd();
        m_NewAward.text = NewAward.ToString();
        m_NewAward.gameObject.SetActive(NewAward > 0);
        m_NewAwardIcon.gameObject.SetActive(NewAward > 0);
        // An open ruins window also refreshes its own award display.
        if (m_VestigesWndControll != null)
        {
            m_VestigesWndControll.UpdateAwards();
        }
    }
    /// <summary>
    /// 补充体力成功时调用的方法
    /// </summary>
    public void EnergyResumeResponse()
    {
        if (m_ShopWndControll != null)
        {
            m_ShopWndControll.OpenEnergyResumeSuccess();
        }
    }

    /// <summary>
    /// 扩充篱笆成功时调用的方法
    /// </summary>
    public void FenceExpandResponse(M2C_FenceExpand data)
    {
        if (m_ShopWndControll != null)
        {
            m_ShopWndControll.OpenFenceExpandSuccess(data);
        }
    }

    /// <summary>
    /// 扩充道具栏成功时调用的方法
    /// </summary>
    public void ItemExpandResponse(M2C_ItemExpand data)
    {
        if (m_ShopWndControll != null)
        {
            m_ShopWndControll.OpenItemExpandSuccess(data);
        }
    }

    /// <summary>
    /// 扩充好友上限成功时调用的方法
    /// </summary>
    public void FriendExpandResponse(M2C_FriendExpand data)
    {
        if (m_ShopWndControll != null)
        {
            m_ShopWndControll.OpenFriendExpandSuccess(data);
        }
    }

    /// <summary>
    /// 战斗开始
    /// </summary>
    public void BattleStart()
    {
        // Only with the ruins window open does the battle start take effect, followed by an award
        // badge refresh.
        if (m_VestigesWndControll != null) { m_VestigesWndControll.BattleStart(); SetNewAwardIcon(); }
    }

    /// <summary>
    /// 战斗结束
    /// </summary>
    public void BattleOver(M2C_BattleResult Protocol)
    {
        if (m_VestigesWndControll != null) { m_VestigesWndControll.BattleOver(Protocol); }
    }

    /// <summary>
    /// 探索结束
    /// </summary>
    public void CalculationOver(uint PointID, DB_POINT_RECORD PointRecord)
    {
        _POINTDATA_ PointData = _GAMEDATA_<uint, _POINTDATA_>.GetData(PointID);
        // The servant value picks which after-dialog of the point is shown, and a dialog id of 0
        // means none; neither dialog is shown when the point data is not found.
        if (GData.PlayerParams.m_cServant == 1 && PointData != null && PointData.uAfterDialog1 != 0)
        {
            DialogWnd.CreateDialogWnd(PointData.uAfterDialog1, true);
        }
        if (GData.PlayerParams.m_cServant == 2 && PointData != null && PointData.uAfterDialog2 != 0)
        {
            DialogWnd.CreateDialogWnd(PointData.uAfterDialog2, true);
        }

        if (m_VestigesWndControll != null)
        {
            // The ruins window becomes the current window again before it handles the result.
            m_NowWnd = Wnd.VESTIGES;
            m_VestigesWndControll.CalculationOver(PointID);
        }
        if (PointRecord != null)
        {
            // Removing first and then adding puts the new record in place of any earlier record
            // for the same point.
            GData.PlayerParams.m_PointRecords.Remove(PointRecord.point);
            GData.PlayerParams.m_PointRecords.Add(PointRecord.point, PointRecord);
        }

        if (m_VestigesWndControll != null)
        {
            // The point view is searched first directly under the map, then under the island's
            // map; only the first one found is refreshed.
            if (m_VestigesWndControll.m_VestigesMapControll != null && m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll != null)
            {
                m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.RefreshClear();
            }
            else if (m_VestigesWndControll.m_VestigesIslandControl != null && m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll != null && m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll != null)
            {
                m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll.RefreshClear();
            }
        }

        // Runs whether or not a ruins window is open, so the award badge always reflects the
        // finished exploration.
        SetNewAwardIcon();
    }
    /// <summary>
    /// 每日首次登陆检查
    /// </summary>
    void CheckMonthLogin()
    {
        // Requests month-login data only when the feature flag is on, bit 1 of m_uFlag is set, no
        // battle window is assigned and no month-login panel is open. The stored key is compared
        // with the invite id followed by the server year as four digits, month and day as two
        // digits each; the default "000" is too short to equal any built key, so a first run
        // always sends the request.
        if (GData.g_bMonthLogin && (GData.PlayerParams.m_uFlag & 1) != 0 && m_BattleWnd == null && m_MonthLoginControl == null)
        {
            string LoginDate = PlayerPrefs.GetString("MonthLogin", "000");
            string InviteId = GData.PlayerParams.m_pInviteId + GData.ServerTime.Year.ToString("0000") + GData.ServerTime.Month.ToString("00") + GData.ServerTime.Day.ToString("00");
            if (LoginDate != InviteId)
            {
                NetworkTask.PostPacket(new C2M_MONTHLOGIN());
            }
        }
    }

    /// <summary>
    /// 记录首次登陆情况
    /// </summary>
    public void MonthLogin(DB_AWARD_RECORD AwardRecord)
    {
        // A second response is ignored while a panel is open, so at most one panel exists.
        if (m_MonthLoginControl != null)
        {
            return;
        }
        m_MonthLoginControl = (Instantiate(Resources.Load("THSGUIEx/MainScreen/MonthLogin")) as GameObject).GetComponent<MonthLoginControl>();
        if (m_MonthLoginControl != null)
        {
            // The saved key uses the award record's UpdateTime, read as DateTime ticks, rather
            // than the server clock; it stops further requests on the day this record belongs to.
            DateTime Date = new DateTime(AwardRecord.UpdateTime);
            PlayerPrefs.SetString("MonthLogin", GData.PlayerParams.m_pInviteId + Date.Year.ToString("0000") + Date.Month.ToString("00") + Date.Day.ToString("00"));
            // The panel is parented under the main panel instead of this object, so destroying
            // window content does not remove it.
            m_MonthLoginControl.transform.parent = GData.m_MainPanel.transform;

            m_MonthLoginControl.m_MainScreenControl = this;
            m_MonthLoginControl.Open(AwardRecord);
        }
    }
}
