/*
 * Holds process-wide game state in static fields. GameMainObject.Awake assigns the cameras, panel
 * and data loader, and most properties read straight through to gameMainObject, so they throw
 * until that Awake has run. The task and message methods forward to taskScheduler, which is
 * created only in GameMainObject.FirstSetup, so calling them earlier dereferences null.
 * HttpServerURL chooses where PatcherMainObject downloads from, and an empty result makes start-up
 * skip patching entirely.
 */
using UnityEngine;
using Facebook;
using TELRELIN;
using TELRELIN.Data;
using TELRELIN.Debug.Loggers;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.Tasks;
using TELRELIN.Tasks.Base;

public static class GData
{
    public static TaskScheduler taskScheduler;
    public static GameMainObject gameMainObject;
    
    public static DataLoadManager dataLoadManager;

    public static PatcherMainObject m_PatcherMainObject;

    public static UIPanel m_MainPanel = null;

    public static Camera m_CameraClear = null;

    public static UICamera m_CameraBackground = null;

    public static UICamera m_CameraMain = null;

    public static UICamera m_CameraList = null;

    public static UICamera m_CameraBattle = null;

    public static UICamera m_CameraForeground = null;

    public static UICamera m_CameraTalk = null;

    public static UICamera m_CameraPopup = null;

    /// <summary>
    /// Starts as an empty token and is replaced in GameMainObject.OnNotifyToken once the native
    /// token arrives.
    /// </summary>
    public static C2A_NotifyToken g_NotifyToken = new C2A_NotifyToken();

    public enum FontType
    {
        TW = 0,
        JP = 1,
    }

    /// <summary>
    /// Selects the download location in HttpServerURL; NONE maps to no URL.
    /// </summary>
    public enum PatchType
    {
        NONE = 0,

        FY_ANDROID = 1,
        FY_IPHONE = 2,

        //測試
        TW_TEST_ANDROID = 3,
        TW_TEST_IPHONE = 4,

        //台灣
        TW_ANDROID = 5,
        TW_IPHONE = 6,
        TW_IPHONE2 = 7,

        //測試
        JP_TEST_ANDROID = 8,
        JP_TEST_IPHONE = 9,
    }

    public enum SERVERTYPE : byte
    {
        LOCAL   = 1,
        TELRELIN      = 2,

        TW_TEST = 3,
        TW      = 4,

        JP_TEST = 5,
        JP      = 6
    }

    public enum SettingType
    {
        LOCAL_TW,
        LOCAL_JP,
        Patch,
    }

    public static TELRELIN.Data.PlayerParams PlayerParams { get; set; }

    /// <summary>
    /// Always reads false.
    /// </summary>
    public static bool IsSelfDebugMode
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Stores the server time as a base offset from app start, so the reported time keeps advancing
    /// between server updates. Example: setting 12:00:10 when realtimeSinceStartup is 10 s stores a
    /// base of 12:00:00, and reading at 70 s gives 12:01:10. Reads made before any set start from
    /// DateTime's default value.
    /// </summary>
    public static System.DateTime ServerTime
    {
        set
        {
            gameMainObject.g_ServerTime = value.AddSeconds(-Time.realtimeSinceStartup);
        }
        get
        {
            return gameMainObject.g_ServerTime.AddSeconds(Time.realtimeSinceStartup);
        }
    }

    public static string HttpServerURL
    {
        get
        {
            // A non-empty m_PatchURL on GameMainObject overrides the per-platform table below.
            if (!string.IsNullOrEmpty(gameMainObject.m_PatchURL))
            {
                return gameMainObject.m_PatchURL;
            }
            switch (g_PatchType)
            {
                case PatchType.FY_ANDROID:
                {
                    return "http://203.0.113.1/fts/Android/";
                }
                case PatchType.FY_IPHONE:
                {
                    return "http://203.0.113.1/fts/iPhone/";
                }
                case PatchType.TW_TEST_ANDROID:
                {
                    return "http://203.0.113.2/fts/Android/";
                }
                case PatchType.TW_TEST_IPHONE:
                {
                    return "http://203.0.113.2/fts/iPhone/";
                }
                case PatchType.TW_ANDROID:
                {
                    return "http://203.0.113.3/fts2/Android/";
                }
                case PatchType.TW_IPHONE:
                {
                    return "http://203.0.113.3/fts2/iPhone/";
                }
                case PatchType.TW_IPHONE2:
                {
                    return "http://203.0.113.3/fts/iPhone2/";
                }
                case PatchType.JP_TEST_ANDROID:
                {
                    return "http://203.0.113.4:30055/fts/Android/";
                }
                case PatchType.JP_TEST_IPHONE:
                {
                    return "http://203.0.113.4:30055/fts/iPhone/";
                }
                // NONE, and any value outside the table, returns an empty string.
                // GameMainObject.Awake treats an empty string as having no patch server and goes
                // straight to first setup.
                default:
                {
                    return string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Returns the id assigned by the scheduler, which the uint overloads of ReleaseTask,
    /// SendMessage and PostMessage accept.
    /// </summary>
    public static uint AddTask(Task task)
    {
        return taskScheduler.AddTask(task);
    }

    public static void ReleaseTask(TaskType taskType)
    {
        taskScheduler.ReleaseTask(taskType);
    }

    public static void ReleaseTask(Task task)
    {
        taskScheduler.ReleaseTask(task);
    }

    public static void ReleaseTask(uint taskId)
    {
        taskScheduler.ReleaseTask(taskId);
    }

    public static void ReleaseAllTask()
    {
        taskScheduler.ReleaseAllTask();
    }

    public static void SendMessage(TaskType targetTaskType, int messageID, object param)
    {
        taskScheduler.SendMessage(targetTaskType, messageID, param);
    }

    public static void SendMessage(uint targetTaskId, int messageID, object param)
    {
        taskScheduler.SendMessage(targetTaskId, messageID, param);
    }

    /// <summary>
    /// Unlike SendMessage, the PostMessage overloads return the scheduler's result to the caller.
    /// </summary>
    public static object PostMessage(TaskType targetTaskType, int messageID, object param)
    {
        return taskScheduler.PostMessage(targetTaskType, messageID, param);
    }

    public static object PostMessage(uint targetTaskId, int messageID, object param)
    {
        return taskScheduler.PostMessage(targetTaskId, messageID, param);
    }

    public static object PostMessage(Message msg)
    {
        return taskScheduler.PostMessage(msg);
    }

    public static bool TryGetTask(TaskType taskType)
    {
        return taskScheduler.TryGetTask(taskType);
    }

    public static Task GetTask(TaskType taskType)
    {
        return taskScheduler.GetTask(taskType);
    }

    /// <summary>
    /// Shortcut for messages aimed at the FieldTask type; this Post variant discards the
    /// scheduler's return value.
    /// </summary>
    public static void PostMessageForFieldTask(int messageID, object param)
    {
        taskScheduler.PostMessage(TaskType.FieldTask, messageID, param);
    }

    public static void SendMessageForFieldTask(int messageID, object param)
    {
        taskScheduler.SendMessage(TaskType.FieldTask, messageID, param);
    }

    /// <summary>
    /// These settings and flags are read live from GameMainObject's inspector fields, so changes
    /// there show up here at once. Among the g_ properties, only g_pAccount has a setter.
    /// </summary>
    public static SERVERTYPE g_ServerType
    {
        get
        {
            return gameMainObject.g_ServerType;
        }
    }

    /// <summary>
    /// 取得手機類型
    /// </summary>
    public static PatchType g_PatchType
    {
        get
        {
            return gameMainObject.g_PatchType;
        }
    }

    /// <summary>
    /// 取得設定檔編碼
    /// </summary>
    public static SettingType g_SettingType
    {
        get
        {
            return gameMainObject.g_SettingType;
        }
    }

    /// <summary>
    /// 取得國家語系
    /// </summary>
    public static FontType g_FontType
    {
        get
        {
            return gameMainObject.g_FontType;
        }
    }

    /// <summary>
    /// GameMainObject.Awake loads the initial value from the PlayerPrefs key "Account". This setter
    /// changes only the in-memory field and does not write PlayerPrefs.
    /// </summary>
    public static string g_pAccount
    {
        get
        {
            return gameMainObject.m_Account;
        }
        set
        {
            gameMainObject.m_Account = value;
        }
    }

    public static bool g_bGooglePlay
    {
        get
        {
            return gameMainObject.m_bGooglePlay;
        }
    }

    public static bool g_bMyCard
    {
        get
        {
            return gameMainObject.m_bMyCard;
        }
    }

    public static bool g_bWorldBoss
    {
        get
        {
            return gameMainObject.m_bWorldBoss;
        }
    }

    public static bool g_bMonthLogin
    {
        get
        {
            return gameMainObject.m_bMonthLogin;
        }
    }

    public static bool g_bExploreAcce
    {
        get
        {
            return gameMainObject.m_bExploreAcce;
        }
    }

    public static bool g_bFBShare
    {
        get
        {
            return gameMainObject.m_bFBShare;
        }
    }
}
