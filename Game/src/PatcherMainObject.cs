/*
 * Downloads the patch manifest and asset bundles, mounts them in the data loader, and reports
 * completion through m_UpdateSucess, which GameMainObject polls. Start is a coroutine that retries
 * version.txt until it loads, then parses the setting lines and bundle entries. It then keeps up
 * to eight bundle downloads running each frame while updating a megabyte progress label. The
 * setting bundle is parsed on a worker thread, and completion waits for that thread to end.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;

public class PatcherMainObject : MonoBehaviour
{
    public UILabel m_UpdateStateText;
    /// <summary>
    /// The label text is captured in Awake and used as a two-argument format string for the current
    /// and total megabytes.
    /// </summary>
    private string m_UpdateStateFormat;

    public string m_ProtocolVersion = string.Empty;

    public uint m_ShowSet = 99;
    public uint m_NewSet = 8;

    // false = 顯示更新中的畫面, true = 已被更新
    public bool m_UpdateSucess;
	
	//維護中? > 不進login
	public int m_nIsMaintain = 0;
    public ulong m_uTotalCRC;


    public Thread m_LoadSettingThread;

    void Awake()
    {
        m_UpdateStateFormat = m_UpdateStateText.text;
        m_UpdateStateText.text = string.Format(m_UpdateStateFormat, string.Empty, string.Empty);
        m_UpdateStateText.m_nStringID = 0;

        m_UpdateSucess = false;

        // Default protocol version in hex; a protocol_version line in version.txt overrides it.
        m_ProtocolVersion = TELRELIN.Network.ProtocolID.Version.ToString("x");

        m_uTotalCRC = 0;
    }

    // Use this for initialization
    IEnumerator Start()
    {
        WWW version;
        do
        {
            // The ticks query string makes every request a new URL; a failed fetch is retried on
            // the next frame with no limit.
            version = new WWW(GData.HttpServerURL + "version.txt?t=" + DateTime.Now.Ticks);
            yield return version;
        } 
        while (!string.IsNullOrEmpty(version.error));

        int totalDownloadSize = 0;
        SortedList<string, TELRELIN.AssetBundleInfo> abInfos = new SortedList<string, TELRELIN.AssetBundleInfo>();
        foreach (string line in version.text.Split(new char[] { '\r', '\n' }))
        {
            string[] entries = line.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);

            TELRELIN.AssetBundleInfo abInfo = null;
            // Key lines must be a single tab-free field, and each substring length equals its
            // prefix length. int.Parse and uint.Parse throw on a malformed value, which stops the
            // coroutine and leaves m_UpdateSucess false.
            if (entries.Length == 1 && entries[0].StartsWith("protocol_version="))
            {
                m_ProtocolVersion = entries[0].Substring(17);
            }
			else if (entries.Length == 1 && entries[0].StartsWith("maintain="))
			{
				m_nIsMaintain = int.Parse(entries[0].Substring(9));
			}
            else if (entries.Length == 1 && entries[0].StartsWith("show_set="))
            {
                m_ShowSet = uint.Parse(entries[0].Substring(9));
            }
            else if (entries.Length == 1 && entries[0].StartsWith("new_set="))
            {
                m_NewSet = uint.Parse(entries[0].Substring(8));
            }
            else if ((abInfo = TELRELIN.AssetBundleInfo.Parse(entries)) != null)
            {
                // The setting bundle is keyed as _setting so later steps can recognise it; a
                // repeated name makes Add throw.
                abInfos.Add(abInfo.Filename=="setting"?"_setting":abInfo.Filename, abInfo);
                m_uTotalCRC += abInfo.CRC;
            }
            // Every parsed bundle counts toward the total once, including any whose download is
            // retried later.
            if (abInfo != null)
            {
                totalDownloadSize += abInfo.Size;
            }
        }

        m_UpdateStateText.gameObject.SetActive(true);
        showDownloadProgress(0, totalDownloadSize);

        int currentDownloadSize = 0;
        // Clears every mount before the freshly listed bundles are mounted again.
        GData.dataLoadManager.UnmountAll();
        while (abInfos.Count > 0)
        {
            int downloadingSize = 0;
            int downloadingCount = 0;
            for (int i = 0; i < abInfos.Count; i++)
            {
                if (abInfos.Values[i].Link == null)
                {
                    continue;
                }

                // Partial progress is counted in bytes; for example, progress 0.5 of a
                // 4,000,000-byte bundle adds 2,000,000.
                if (!abInfos.Values[i].Link.isDone)
                {
                    downloadingSize += (int) (abInfos.Values[i].Link.progress * abInfos.Values[i].Size);
                    downloadingCount++;
                }
                else
                {
                    if (!string.IsNullOrEmpty(abInfos.Values[i].Link.error))
                    {
                        UnityEngine.Debug.Log(abInfos.Values[i].Filename + " " + abInfos.Values[i].Link.error);
                        // Clearing Link returns the bundle to the unstarted set, so the next loop
                        // pass requests it again.
                        abInfos.Values[i].Link = null;
                        continue;
                    }
                    else if (abInfos.Keys[i] != "_setting")
                    {
                        GData.dataLoadManager.MountAdd(abInfos.Values[i].Filename, abInfos.Values[i].Link.assetBundle);
                    }
                    else if (GData.g_SettingType == GData.SettingType.Patch)
                    {
                        SortedList<string, XmlTextReader> xmls = new SortedList<string, XmlTextReader>();
                        foreach (UnityEngine.Object obj in abInfos.Values[i].Link.assetBundle.LoadAll())
                        {
                            if (obj is TextAsset)
                            {
                                TextAsset textAsset = obj as TextAsset;
                                XmlTextReader reader = new XmlTextReader(new StringReader(textAsset.text));
                                reader.XmlResolver = null;
                                xmls.Add(obj.name, reader);
                            }
                        }
                        // Unload(false) releases the bundle's file data but keeps the TextAssets
                        // already loaded, whose text is already wrapped in readers.
                        abInfos.Values[i].Link.assetBundle.Unload(false);
                        GData.dataLoadManager.MountAdd(abInfos.Values[i].Filename, abInfos.Values[i].Link.assetBundle);
                        
                        m_LoadSettingThread = new Thread(LoadDataTheard1);
                        m_LoadSettingThread.Name = "LoadDataTheard1";
                        m_LoadSettingThread.Start(xmls);
                    }
                    currentDownloadSize += abInfos.Values[i].Size;

                    // Decrementing i keeps the loop on the entry that slid into the removed slot.
                    abInfos.RemoveAt(i--);
                }
            }

            // Tops up to eight active downloads. Only the setting bundle passes its CRC; the
            // others pass 0, which skips the CRC check.
            for (int i = 0; i < abInfos.Count && downloadingCount < 8; i++)
            {
                if (abInfos.Values[i].Link == null)
                {
                    abInfos.Values[i].Link = 
                        WWW.LoadFromCacheOrDownload(
                        GData.HttpServerURL + abInfos.Values[i].Filename, abInfos.Values[i].VersionNum,
                                                abInfos.Keys[i]=="_setting"?abInfos.Values[i].CRC:0);
                    downloadingCount++;
                }
            }

            showDownloadProgress(currentDownloadSize + downloadingSize, totalDownloadSize);
            yield return null;
        }

        // Waits for the XML load thread so game data is ready before GameMainObject moves on.
        while (m_LoadSettingThread != null && 
               m_LoadSettingThread.Name == "LoadDataTheard1" &&  m_LoadSettingThread.IsAlive == true)
        {
            yield return null;
        }

        m_UpdateSucess = true;
    }

    /// <summary>
    /// Runs off the main thread and only reads the prepared readers; "set" and "drawcard" return
    /// null, as in GameMainObject's local loader.
    /// </summary>
    void LoadDataTheard1(object obj)
    {
        SortedList<string, XmlTextReader> xmls = obj as SortedList<string, XmlTextReader>;
        TELRELIN.GameData._GAMEDATA_.LoadDataFromXML1(
            delegate(string name)
            {
                if (name == "set" || name == "drawcard")
                {
                    return null;
                }

                XmlTextReader xtr;
                if (xmls.TryGetValue(name, out xtr))
                {
                    return xtr;
                }
                return null;
            }
        );
    }

    void showDownloadProgress(int current, int total)
    {
        // Integer division truncates to whole megabytes, so 5,500,000 bytes shows as 5.
        m_UpdateStateText.text = string.Format(m_UpdateStateFormat, current / (1024 * 1024), total / (1024 * 1024));
    }


} // end of public class PatcherMainObject : MonoBehaviour
