/*
 * Boots the game through GameHarness with key=value arguments of the kind Scene.Build reads, then
 * checks the engine's and the game's static state. The boot theory covers camera viewports for
 * three screen shapes, the string table, the stored account and notify token, the FB app id, the
 * first tasks and the frame counter. The log test checks the dated log file, and the last test
 * drives GData's patch URL, server clock and task scheduler directly. Engine, PlayerPrefs, FB and
 * GData keep static state between tests, so the boot test resets the parts it checks before
 * calling Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TELRELIN.Debug.Loggers;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.Tasks;
using TELRELIN.Tasks.Base;
using UnityEngine;
using Xunit;

public class BootTests
{
    /// <summary>
    /// The property is static and stays set after an earlier boot in the same run, so it is put
    /// back to false through reflection.
    /// </summary>
    internal static void ResetFB()
    {
        typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
    }

    /// <summary>
    /// Gives null when boot has not loaded entry 675, so the assertions that compare it fail
    /// instead of throwing.
    /// </summary>
    internal static string String675()
    {
        return _GAMEDATA_<uint, _STRINGDATA_>.GetData(675)?.pString;
    }

    /// <summary>
    /// Each row is the viewport of the largest 9:16 area centred on the screen. At 1920x1080 it is
    /// 1080 × 0.5625 = 607.5 px wide, 607.5 / 1920 = 0.31640625 and x = (1 − 0.31640625) / 2 =
    /// 0.341796875. At 1080x2400 it is 1080 / 0.5625 = 1920 px high, 1920 / 2400 = 0.8, so y = 0.1.
    /// </summary>
    [Theory]
    [InlineData("1920x1080", 0.341796875f, 0f, 0.31640625f, 1f)]
    [InlineData("1536x2048", 0.125f, 0f, 0.75f, 1f)]
    [InlineData("1080x2400", 0f, 0.1f, 1f, 0.8f)]
    public void Boot_CamerasTablesAccountTokenFirstSetupFps(string screen, float x, float y, float w, float h)
    {
        using (GameHarness g = new GameHarness())
        {
            // persistentDataPath must be set before SetString because its setter drops the cached
            // PlayerPrefs. The Account written next then lands in this harness's folder, where
            // boot reads it back.
            Engine.Reset();
            Application.persistentDataPath = g.DataPath;
            PlayerPrefs.SetString("Account", "acc-7");
            ResetFB();
            // Clearing PlayerParams and keeping the old token lets the wait below tell values made
            // by this boot from leftovers of earlier tests.
            GData.PlayerParams = null;
            C2A_NotifyToken pOld = GData.g_NotifyToken;
            GameMainObject game = g.Start("screen=" + screen, "fps=1");

            foreach (UICamera c in new[] { game.m_CameraBackground, game.m_CameraMain, game.m_CameraList, game.m_CameraBattle,
                game.m_CameraForeground, game.m_CameraTalk, game.m_CameraPopup })
            {
                Rect r = c.camera.rect;
                Assert.Equal(0.5625f, c.camera.aspect);
                // Both sides are rounded to four places so that float error in the rect arithmetic
                // cannot fail an exact comparison.
                Assert.Equal(new[] { x, y, w, h }.Select(f => MathF.Round(f, 4)), new[] { r.x, r.y, r.width, r.height }.Select(f => MathF.Round(f, 4)));
            }
            // The text is read straight from string.xml in the output folder, so this checks that
            // boot loaded row 675 unchanged.
            XElement pRow = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources/setting/string.xml")).Root
                .Elements("row").First(e => (string)e.Attribute("id") == "675");
            Assert.Equal(pRow.Attribute("text").Value, String675());
            Assert.Equal("acc-7", game.m_Account);

            Assert.True(g.RunUntil(() => GData.g_NotifyToken != pOld && GData.PlayerParams != null));
            Assert.Equal(PlayerPrefs.GetString("NotifyToken"), GData.g_NotifyToken.token);
            Assert.Equal(String675(), FB.AppId);
            Assert.True(GData.TryGetTask(TaskType.NetworkTask) && GData.TryGetTask(TaskType.TitleTask));

            // The frame counter is a private field, read through reflection. With fps=1 it is
            // expected to be 30, give or take one.
            g.Frame(70);
            FieldInfo pFps = typeof(GameMainObject).GetField("m_nShowFPS", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.InRange((int)pFps.GetValue(game), 29, 31);
        }
    }

    [Fact]
    public void Log_LandsInDatedFileWithLevel()
    {
        using (GameHarness g = new GameHarness())
        {
            g.Start();
            Logger.Instance.Notice("boot {0}", 15);
            Logger.Instance.Error("bad thing");
            // The file is named by the local date as yyyyMMdd under logs in the data folder. Each
            // line carries its level in brackets and the formatted message, so {0} becomes 15.
            string pText = File.ReadAllText(Path.Combine(g.DataPath, "logs", DateTime.Now.ToString("yyyyMMdd") + ".log"));
            Assert.Contains("[Notice] boot 15", pText);
            Assert.Contains("[Error] bad thing", pText);
        }
    }

    /// <summary>
    /// Logs every lifecycle call and message together with the Id the scheduler gave it, and
    /// answers a message with its parameter plus "!", so both the order of calls and PostMessage
    /// results can be checked.
    /// </summary>
    private class Probe : Task
    {
        private List<string> m_Log;

        public Probe(List<string> log, TaskType type, int priority) : base(type, priority) { m_Log = log; }
        public override void Awake() { m_Log.Add("Awake " + Id); }
        public override void Start() { m_Log.Add("Start " + Id); }
        public override void Update() { m_Log.Add("Update " + Id); }
        public override void Release() { m_Log.Add("Release " + Id); }

        public override object OnMessage(Message msg)
        {
            m_Log.Add("Msg " + Id + ":" + msg.m_MessageID);
            return msg.m_Param + "!";
        }
    }

    [Fact]
    public void GData_PatchUrlServerTimeAndTasks()
    {
        using (GameHarness g = new GameHarness())
        {
            // no server answers here, so no login reply moves the server time below
            GameMainObject game = g.Start("server=127.0.0.1:1");
            Assert.Equal(string.Empty, GData.HttpServerURL);
            game.g_PatchType = GData.PatchType.TW_ANDROID;
            Assert.Equal("http://203.0.113.3/fts2/Android/", GData.HttpServerURL);
            game.g_PatchType = GData.PatchType.JP_TEST_IPHONE;
            Assert.Equal("http://203.0.113.4:30055/fts/iPhone/", GData.HttpServerURL);
            // A non-empty m_PatchURL wins over the URL chosen by patch type, even while
            // JP_TEST_IPHONE is still set.
            game.m_PatchURL = "http://127.0.0.1:8000/";
            Assert.Equal("http://127.0.0.1:8000/", GData.HttpServerURL);

            DateTime t = new DateTime(2026, 12, 14, 9, 0, 0);
            GData.ServerTime = t;
            // 30 harness frames are expected to move the server clock by one second, within 0.01,
            // so each frame stands for about 1/30 s.
            g.Frame(30);
            Assert.InRange((GData.ServerTime - t).TotalSeconds, 0.99, 1.01);

            List<string> log = new List<string>();
            // With a fresh scheduler only the probes are registered, and their Ids start at 1.
            GData.taskScheduler = new TaskScheduler(game);
            uint a = GData.AddTask(new Probe(log, TaskType.FieldTask, 60));
            uint b = GData.AddTask(new Probe(log, TaskType.TitleTask, 10));
            Task c = new Probe(log, TaskType.NetworkTask, 30);
            GData.AddTask(c);
            GData.SendMessage(TaskType.FieldTask, 5, "x");
            GData.SendMessage(b, 6, "y");
            Assert.Equal(new[] { "Awake 1", "Start 1", "Awake 2", "Start 2", "Awake 3", "Start 3" }, log);
            log.Clear();
            GData.taskScheduler.Update();
            // Queued messages are delivered first, in sending order. Tasks then update by
            // ascending priority value: b (10, Id 2), c (30, Id 3), a (60, Id 1).
            Assert.Equal(new[] { "Msg 1:5", "Msg 2:6", "Update 2", "Update 3", "Update 1" }, log);

            Assert.Equal("z!", GData.PostMessage(TaskType.NetworkTask, 7, "z"));
            Assert.Equal("w!", GData.PostMessage(a, 8, "w"));
            Assert.Equal("v!", GData.PostMessage(new Message(TaskType.TitleTask, 9, "v")));
            Assert.Same(c, GData.GetTask(TaskType.NetworkTask));
            log.Clear();
            GData.ReleaseTask(TaskType.FieldTask);
            GData.ReleaseTask(c);
            GData.ReleaseTask(b);
            // Release runs at once and in call order, whether the task is named by type, by
            // instance or by Id.
            Assert.Equal(new[] { "Release 1", "Release 3", "Release 2" }, log);
            Assert.False(GData.TryGetTask(TaskType.TitleTask) || GData.TryGetTask(TaskType.NetworkTask) || GData.TryGetTask(TaskType.FieldTask));
            Assert.Null(GData.PostMessage(a, 8, "w"));

            GData.AddTask(new Probe(log, TaskType.FieldTask, 1));
            GData.AddTask(new Probe(log, TaskType.TitleTask, 1));
            GData.ReleaseAllTask();
            Assert.Null(GData.GetTask(TaskType.FieldTask));
            Assert.Null(GData.GetTask(TaskType.TitleTask));
        }
    }
}
