/*
 * Boots the client and drives a small start-up state machine from Unity's update callbacks. Awake
 * publishes scene objects into GData, letterboxes the UI cameras to 9:16, loads the local setting
 * XML when not patching, and picks the first state based on whether a patch URL exists. Update
 * runs CheckIsPatched each frame until the spawned PatcherMainObject reports success, runs
 * FirstSetup once to create the task scheduler and opening tasks, then ticks the scheduler.
 * LateUpdate and FixedUpdate tick the scheduler only after that final state is reached, and
 * LateUpdate also counts frames for an optional FPS overlay.
 */
using UnityEngine;
using TELRELIN;
using TELRELIN.Debug.Loggers;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.Tasks;
using TELRELIN.Tasks.Base;
using System.Xml;
using System.IO;


public class GameMainObject : MonoBehaviour
{
    /// <summary>
    /// Update dispatches on this value: StartPatch and FirstSetup each run their own step, and any
    /// other value ticks the task scheduler.
    /// </summary>
    private enum StartState
    {
        StartPatch,
        FirstSetup,
        WayToGo,
        ErrorOccured,
    }
    private StartState m_StartState;

    // the Main panel
    public UIPanel m_MainPanel;

    public Camera m_CameraClear;

    public UICamera m_CameraBackground;

    public UICamera m_CameraMain;

    public UICamera m_CameraList;

    public UICamera m_CameraBattle;

    public UICamera m_CameraForeground;

    public UICamera m_CameraTalk;

    public UICamera m_CameraPopup;

    // 伺服器種類
    public GData.SERVERTYPE g_ServerType = GData.SERVERTYPE.LOCAL;

    // 平台類型
    public GData.PatchType g_PatchType;

    // 設定檔編碼
    public GData.SettingType g_SettingType;

    // 語系
    public GData.FontType g_FontType;

    public string m_ServerIP = "127.0.0.1";
    public ushort m_ServerPort = 7000;
    public string m_PatchURL = string.Empty;

    /// <summary>
    /// Whether to show FPS.
    /// </summary>
    public bool m_bFramePerSecond;

    /// <summary>
    /// Frames counted in LateUpdate are copied into m_nShowFPS about once a second for OnGUI to
    /// display.
    /// </summary>
    private float m_fLastShowFPS;
    private int m_nShowFPS;
    private int m_nFrameCount;

    public string m_Account = string.Empty;

    public bool m_bWorldBoss = true;
    public bool m_bMonthLogin = true;
    public bool m_bExploreAcce = true;
    public bool m_bGooglePlay = true;
    public bool m_bMyCard = true;
    public bool m_bFBShare = true;

    /// <summary>
    /// GData.ServerTime adds realtimeSinceStartup to this base time.
    /// </summary>
    public System.DateTime g_ServerTime;

    private void Awake()
    {
        TELRELIN.Utility.Initialize();

        //  開啟背景執行
        Application.runInBackground = true;

        // Must be set before anything reads a GData property, because those properties read
        // through this reference.
        GData.gameMainObject = this;

        Shader.EnableKeyword("PARTICLE_SCALER");
        Input.multiTouchEnabled = false;

        GData.m_MainPanel = m_MainPanel;
        GData.m_CameraClear = m_CameraClear;
        GData.m_CameraBackground = m_CameraBackground;
        GData.m_CameraMain = m_CameraMain;
        GData.m_CameraList = m_CameraList;
        GData.m_CameraBattle = m_CameraBattle;
        GData.m_CameraForeground = m_CameraForeground;
        GData.m_CameraTalk = m_CameraTalk;
        GData.m_CameraPopup = m_CameraPopup;

        // 畫面比例為 9:16(0.5625)
        const float CAMERA_ASPECT_RATIO = 0.5625f;

        // All seven UI cameras render at 9:16; m_CameraClear's aspect and rect are left unchanged.
        m_CameraBackground.camera.aspect = CAMERA_ASPECT_RATIO;
        m_CameraMain.camera.aspect = CAMERA_ASPECT_RATIO;
        m_CameraList.camera.aspect = CAMERA_ASPECT_RATIO;
        m_CameraBattle.camera.aspect = CAMERA_ASPECT_RATIO;
        m_CameraForeground.camera.aspect = CAMERA_ASPECT_RATIO;
        m_CameraTalk.camera.aspect = CAMERA_ASPECT_RATIO;
        m_CameraPopup.camera.aspect = CAMERA_ASPECT_RATIO;

        // Letterboxes to a centred 9:16 viewport. Example: 1536x2048 is wider than
        // 2048*0.5625=1152, so the width fraction is 1152/1536=0.75 and x=0.125. Example:
        // 1080x2340 is not wider, so the height fraction is (1080/0.5625)/2340≈0.82 and y≈0.09. An
        // exact 9:16 screen takes the else branch with a fraction of 1.
        if (Screen.width > Screen.height * CAMERA_ASPECT_RATIO)
        {
            // 裝置畫面太寬，做左右縮小
            float fWidth = Screen.height * CAMERA_ASPECT_RATIO / Screen.width;
            m_CameraBackground.camera.rect = new Rect(0.5f - fWidth / 2f, 0f, fWidth, 1f);
            m_CameraMain.camera.rect = new Rect(0.5f - fWidth / 2f, 0f, fWidth, 1f);
            m_CameraList.camera.rect = new Rect(0.5f - fWidth / 2f, 0f, fWidth, 1f);
            m_CameraBattle.camera.rect = new Rect(0.5f - fWidth / 2f, 0f, fWidth, 1f);
            m_CameraForeground.camera.rect = new Rect(0.5f - fWidth / 2f, 0f, fWidth, 1f);
            m_CameraTalk.camera.rect = new Rect(0.5f - fWidth / 2f, 0f, fWidth, 1f);
            m_CameraPopup.camera.rect = new Rect(0.5f - fWidth / 2f, 0f, fWidth, 1f);
        }
        else
        {
            // 裝置畫面太高，做上下縮小
            float fHeight = (Screen.width / CAMERA_ASPECT_RATIO) / Screen.height;
            m_CameraBackground.camera.rect = new Rect(0f, 0.5f - fHeight / 2f, 1f, fHeight);
            m_CameraMain.camera.rect = new Rect(0f, 0.5f - fHeight / 2f, 1f, fHeight);
            m_CameraList.camera.rect = new Rect(0f, 0.5f - fHeight / 2f, 1f, fHeight);
            m_CameraBattle.camera.rect = new Rect(0f, 0.5f - fHeight / 2f, 1f, fHeight);
            m_CameraForeground.camera.rect = new Rect(0f, 0.5f - fHeight / 2f, 1f, fHeight);
            m_CameraTalk.camera.rect = new Rect(0f, 0.5f - fHeight / 2f, 1f, fHeight);
            m_CameraPopup.camera.rect = new Rect(0f, 0.5f - fHeight / 2f, 1f, fHeight);
        }

        GData.dataLoadManager = GetComponent<DataLoadManager>();

        // An empty patch URL skips the patcher and goes straight to first setup.
        if (GData.HttpServerURL == string.Empty)
        {
            this.m_StartState = StartState.FirstSetup;
        }
        else
        {
            this.m_StartState = StartState.StartPatch;
        }

        // For the Patch setting type, the XML tables come from the downloaded bundle on
        // PatcherMainObject's worker thread, so local loading is skipped here.
        if (g_SettingType != GData.SettingType.Patch) 
        {
            _GAMEDATA_.LoadDataFromXML1(XmlReaderFunc);
            _GAMEDATA_.LoadDataFromXML2(XmlReaderFunc);

            Resources.UnloadUnusedAssets();
        }

        m_Account = PlayerPrefs.GetString("Account", string.Empty);

        // The native side calls back by method name, so renaming OnNotifyToken breaks the
        // callback.
        StartCoroutine(Native.GetNotifyTokenCo(this, "OnNotifyToken"));
    }

    /// <summary>
    /// Replaces the shared token with a new one parsed from the native string.
    /// </summary>
    private void OnNotifyToken(string token)
    {
        GData.g_NotifyToken = new C2A_NotifyToken();

        GData.g_NotifyToken.Parse(token);

        UnityEngine.Debug.Log("token = " + token);
        UnityEngine.Debug.Log("GData.g_NotifyToken.token = " + GData.g_NotifyToken.token);
    }

    private void OnDestroy()
    {
        Shader.DisableKeyword("PARTICLE_SCALER");
    }

    // Use this for initialization
    private void Start()
    {
        // The music preference defaults to on (1) when it has never been saved; FirstSetup later
        // starts its own track.
        if (PlayerPrefs.GetInt("SystemMusic", 1) != 0)
        {
            NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus05"));
        }
    }

    /// <summary>
    /// Supplies readers to the game-data loader by table name. "set" and "drawcard" return null,
    /// LOCAL_TW and LOCAL_JP read from different Resources folders, and the Patch type or a missing
    /// asset returns null. XmlResolver is cleared so the reader resolves no external resources.
    /// </summary>
    private XmlTextReader XmlReaderFunc(string name)
    {
        if (name == "set" || name == "drawcard")
        {
            return null;
        }
        
        TextAsset textAsset;

        if (g_SettingType == GData.SettingType.LOCAL_TW)
        {
            textAsset = Resources.Load("setting/" + name) as TextAsset;
        }
        else if (g_SettingType == GData.SettingType.LOCAL_JP)
        {
            textAsset = Resources.Load("setting_jp/" + name) as TextAsset;
        }
        else
        {
            textAsset = null;
        }

        if (textAsset != null)
        {
            XmlTextReader reader = new XmlTextReader(new StringReader(textAsset.text));
            reader.XmlResolver = null;
            return reader;
        }

        return null;
    }

    private void Update()
    {
        switch (m_StartState)
        {
            case StartState.StartPatch:
                CheckIsPatched();
                break;

            case StartState.FirstSetup:
                FirstSetup();
                break;

            default:
                // Covers WayToGo and ErrorOccured.
                if (GData.taskScheduler != null)
                {
                    GData.taskScheduler.Update();
                }
                break;
        }
    }

    private void LateUpdate()
    {
        if (m_StartState != StartState.WayToGo)
        {
            return;
        }

        if (GData.taskScheduler != null)
        {
            GData.taskScheduler.LateUpdate();
        }

        // Example: 58 LateUpdate calls within a window of at least one second show "FPS: 58". The
        // window restarts at the moment of the check, so it can run slightly longer than a second.
        m_nFrameCount++;

        if (Time.realtimeSinceStartup - m_fLastShowFPS >= 1.0f)
        {
            m_fLastShowFPS = Time.realtimeSinceStartup;
            m_nShowFPS = m_nFrameCount;
            m_nFrameCount = 0;
        }
    }

    private void OnGUI()
    {
        if (m_bFramePerSecond)
        {
            GUI.color = Color.red;
            GUI.BeginGroup(new Rect(0f, 0f, 100f, 20f));
            GUILayout.Label("FPS: " + m_nShowFPS);
            GUI.EndGroup();
        }
    }

    private void FixedUpdate()
    {
        if (m_StartState != StartState.WayToGo)
        {
            return;
        }

        if (GData.taskScheduler != null)
        {
            GData.taskScheduler.FixedUpdate();
        }
    }

    private void CheckIsPatched()
    {
        // The patcher prefab is instantiated once and then polled every frame; its Start coroutine
        // sets m_UpdateSucess after the downloads and the setting-load thread have finished.
        if (GData.m_PatcherMainObject == null)
        {
            GData.m_PatcherMainObject =
                ((GameObject)Instantiate(GData.dataLoadManager.LoadObject("THSGUIEx/TitleWnd/PatchMainObject"))).GetComponent<PatcherMainObject>();
            GData.m_PatcherMainObject.gameObject.SetActive(true);
        }

        if (GData.m_PatcherMainObject.m_UpdateSucess == true)
        {
            this.m_StartState = StartState.FirstSetup;
        }
    }

    private void FirstSetup()
    {
        // FB AppId
        UnityEngine.Debug.Log("AppID = " + _GAMEDATA_<uint, _STRINGDATA_>.GetData(675).pString);

        // Either way the SDK ends up activated; on first initialization, activation happens in the
        // completion callback.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(
                delegate()
                {
                    FB.ActivateApp();
                },
                _GAMEDATA_<uint, _STRINGDATA_>.GetData(675).pString,
                delegate (bool shown)
                {
                    // Pauses game time (timeScale 0) while the SDK reports the game hidden, and
                    // resumes normal speed when it is shown again.
                    if (shown)
                    {
                        Time.timeScale = 1f;
                    }
                    else
                    {
                        Time.timeScale = 0f;
                    }
                }
            );
        }

        // Order matters: the scheduler is created, awakened and started before the network and
        // title tasks are added. The state switches to WayToGo only after the scheduler exists, so
        // later frames can tick it.
        GData.taskScheduler = new TaskScheduler(this);
        GData.taskScheduler.Awake();

        GData.PlayerParams = new TELRELIN.Data.PlayerParams();

        GData.taskScheduler.Start();

        GData.AddTask(new NetworkTask(50));
        GData.AddTask(new TitleTask(50));

        // Null when patching was skipped; otherwise the patch panel is hidden once setup is done.
        if (GData.m_PatcherMainObject != null)
        {
            GData.m_PatcherMainObject.gameObject.SetActive(false);
        }
        m_StartState = StartState.WayToGo;

        AudioClip pAudioClip = GData.dataLoadManager.LoadAsAudioClip("Data/mus016");
        if (pAudioClip != null)
        {
            AudioSource pAudioSource = NGUITools.PlayMusic(pAudioClip);
            // The BGMusic preference defaults to ON; when it is off, the track still plays at zero
            // volume.
            if (PlayerPrefs.GetString("BGMusic", "ON") == "ON")
            {
                pAudioSource.volume = 0.7f;
            }
            else
            {
                pAudioSource.volume = 0.0f;
            }
        }
    }
} // end of public class GameMainObject : MonoBehaviour
