// Stands in for the engine's scene file: builds the boot scene and its inspector settings from `key=value` arguments.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TELRELIN;

namespace UnityPlayer
{
    public static class Scene
    {
        private static readonly string[] CAMERAS = { "CameraBackground", "CameraMain", "CameraList", "CameraBattle", "CameraForeground", "CameraTalk", "CameraPopup" };

        public static GameMainObject Build(string[] args)
        {
            Dictionary<string, string> pArgs = new Dictionary<string, string>();
            foreach (string pArg in args)
            {
                int n = pArg.IndexOf('=');
                if (n > 0)
                {
                    pArgs[pArg.Substring(0, n)] = pArg.Substring(n + 1);
                }
            }
            Func<string, string, string> Arg = (k, d) => pArgs.TryGetValue(k, out string v) ? v : d;

            string[] pScreen = Arg("screen", "1080x1920").Split('x');
            Screen.SetResolution(int.Parse(pScreen[0]), int.Parse(pScreen[1]), true);
            string pHome = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            Application.persistentDataPath = Arg("data", Path.Combine(pHome != string.Empty ? pHome : Directory.GetCurrentDirectory(), ".telrelin"));
            Directory.CreateDirectory(Application.persistentDataPath);
            Engine.ResourcesPath = Arg("resources", Path.Combine(AppContext.BaseDirectory, "Resources"));

            GameObject pRoot = new GameObject("GameMainObject");
            pRoot.SetActive(false);
            GameMainObject pMain = pRoot.AddComponent<GameMainObject>();
            pRoot.AddComponent<DataLoadManager>();

            pMain.m_CameraClear = Child(pRoot, "CameraClear").AddComponent<Camera>();
            foreach (string pName in CAMERAS)
            {
                GameObject pCamera = Child(pRoot, pName);
                pCamera.AddComponent<Camera>();
                typeof(GameMainObject).GetField("m_" + pName).SetValue(pMain, pCamera.AddComponent<UICamera>());
            }
            pMain.m_MainPanel = Child(pRoot, "MainPanel").AddComponent<UIPanel>();

            string[] pServer = Arg("server", "127.0.0.1:7000").Split(':');
            pMain.m_ServerIP = pServer[0];
            pMain.m_ServerPort = ushort.Parse(pServer[1]);
            pMain.m_PatchURL = Arg("patchurl", string.Empty);
            pMain.g_PatchType = Enum.Parse<GData.PatchType>(Arg("patch", "NONE"));
            pMain.g_SettingType = Enum.Parse<GData.SettingType>(Arg("setting", "LOCAL_TW"));
            pMain.m_bFramePerSecond = Arg("fps", "0") == "1";

            pRoot.SetActive(true);
            return pMain;
        }

        private static GameObject Child(GameObject pParent, string pName)
        {
            GameObject pChild = new GameObject(pName);
            pChild.transform.parent = pParent.transform;
            return pChild;
        }
    }
}
