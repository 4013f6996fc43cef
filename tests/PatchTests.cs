/*
 * Tests the patcher by serving a generated patch folder over loopback HTTP, starting the game with
 * that URL and stepping frames until the patcher reports success. Patch builds the folder: a
 * setting bundle whose id 675 text gains a "P" prefix, a ui bundle, and a version.txt that also
 * lists a sound bundle which does not exist at first. It can corrupt the setting bundle, and it
 * captures console output so log lines can be checked. One fact checks the normal path; the other
 * checks CRC refusal and the maintain flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TELRELIN.Tasks.Base;
using UnityEngine;
using Xunit;

public class PatchTests
{
    // A static HTTP server on loopback serving the folder's files; others are 404.
    private static HttpListener Serve(string dir, out string url)
    {
        // Port 0 makes the OS pick a free port, which is read back and released so HttpListener
        // can bind the same URL.
        TcpListener t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)t.LocalEndpoint).Port + "/";
        t.Stop();
        HttpListener http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext c;
                // GetContext throws once the listener is disposed by the caller's using block, and
                // that ends this loop.
                try { c = http.GetContext(); } catch (Exception) { return; }
                // The URL path maps straight onto a file name, e.g. "/setting" reads dir/setting.
                string f = Path.Combine(dir, c.Request.Url.AbsolutePath.TrimStart('/'));
                if (File.Exists(f))
                {
                    byte[] b = File.ReadAllBytes(f);
                    c.Response.ContentLength64 = b.Length;
                    c.Response.OutputStream.Write(b, 0, b.Length);
                }
                else
                {
                    c.Response.StatusCode = 404;
                }
                c.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return http;
    }

    // Zips the entries into <dir>/<name>; returns its version.txt line (name, version, crc, size).
    private static string Bundle(string dir, string name, params (string, byte[])[] entries)
    {
        string f = Path.Combine(dir, name);
        using (ZipArchive zip = ZipFile.Open(f, ZipArchiveMode.Create))
        {
            foreach ((string e, byte[] data) in entries)
            {
                // Stored uncompressed, so the archive is at least as large as its data, e.g.
                // big.bytes keeps its 2.5 MB.
                using (Stream s = zip.CreateEntry(e, CompressionLevel.NoCompression).Open())
                {
                    s.Write(data, 0, data.Length);
                }
            }
        }
        byte[] bytes = File.ReadAllBytes(f);
        Ionic.Crc.CRC32 crc = new Ionic.Crc.CRC32();
        crc.SlurpBlock(bytes, 0, bytes.Length);
        // The CRC covers the whole zip file, not its entries; the version is always "1".
        return name + "\t1\t" + (uint)crc.Crc32Result + "\t" + bytes.Length;
    }

    private static PatcherMainObject Patch(GameHarness g, bool bad, out string log, List<string> texts)
    {
        string dir = Path.Combine(g.DataPath, "patch");
        Directory.CreateDirectory(dir);
        string[] setting = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources/setting"), "*.xml");
        string line = Bundle(dir, "setting", setting.Select(x => (Path.GetFileName(x),
            Encoding.UTF8.GetBytes(File.ReadAllText(x).Replace("id=\"675\" text=\"", "id=\"675\" text=\"P")))).ToArray());
        byte[] big = new byte[2500000];
        // Seed 2 makes the random bytes the same on every run.
        new Random(2).NextBytes(big);
        string pSetting = Path.Combine(dir, "setting");
        byte[] good = File.ReadAllBytes(pSetting);
        if (bad)
        {
            // Flipping the lowest bit of the last byte keeps the length but breaks the CRC, since
            // line was computed from the good file.
            File.WriteAllBytes(pSetting, good.Take(good.Length - 1).Append((byte)(good[good.Length - 1] ^ 1)).ToArray());
        }
        // maintain is 1 only for the bad case; the sound entry has CRC 0 and size 1048576, and
        // with no file behind it, its requests get 404.
        File.WriteAllText(Path.Combine(dir, "version.txt"), "protocol_version=7b\nmaintain=" + (bad ? 1 : 0) + "\nshow_set=5\nnew_set=3\n" + line + "\n"
            + Bundle(dir, "ui", ("Hello.prefab", Encoding.UTF8.GetBytes("UILabel\ntext = patched")), ("big.bytes", big))
            + "\nsound\t1\t0\t1048576\n");

        string url;
        StringWriter sw = new StringWriter();
        TextWriter old = Console.Out;
        using (HttpListener http = Serve(dir, out url))
        {
            // Synchronized guards the StringWriter against writes from other threads.
            Console.SetOut(TextWriter.Synchronized(sw));
            BootTests.ResetFB();
            GameMainObject game = g.Start("setting=Patch", "patchurl=" + url);
            PatcherMainObject pm = null;
            Assert.True(g.RunUntil(() => (pm = GData.m_PatcherMainObject) != null));
            // Records each status text as it changes, skipping consecutive repeats; n is passed
            // through as RunUntil's limit.
            bool Run(Func<bool> cond, int n = 3000) => g.RunUntil(() =>
            {
                if (texts.LastOrDefault() != pm.m_UpdateStateText.text)
                {
                    texts.Add(pm.m_UpdateStateText.text);
                }
                return cond();
            }, n);

            // A failed download is fetched again: the update waits until the server has the bundle.
            Assert.True(Run(() => sw.ToString().Contains("sound 404") && (!bad || sw.ToString().Contains("setting CRC Mismatch"))));
            // Extra steps, result ignored, to show success does not arrive while sound is still
            // missing.
            Run(() => false, 30);
            Assert.False(pm.m_UpdateSucess);
            if (bad)
            {
                // A refused setting bundle starts no load thread and leaves text 675 without the
                // prefix.
                Assert.Null(pm.m_LoadSettingThread);
                Assert.Equal("100200300400500", BootTests.String675());
            }
            // The returned line is discarded, so version.txt keeps CRC 0 and size 1048576 for
            // sound.
            Bundle(dir, "sound", ("Ping.txt", Encoding.UTF8.GetBytes("ping")));
            // Restoring the good bytes lets the retried setting download pass the CRC check.
            File.WriteAllBytes(pSetting, good);
            Assert.True(Run(() => pm.m_UpdateSucess));
            Console.SetOut(old);
            log = sw.ToString();
            Assert.Equal("7b", pm.m_ProtocolVersion);
            Assert.Equal(5u, pm.m_ShowSet);
            Assert.Equal(3u, pm.m_NewSet);
            return pm;
        }
    }

    [Fact]
    public void Patch_MountsBundlesLoadsSettingOnThreadThenFirstSetup()
    {
        using (GameHarness g = new GameHarness())
        {
            string log;
            List<string> texts = new List<string>();
            PatcherMainObject pm = Patch(g, false, out log, texts);
            // The first text has blank sizes; totals appear from the second.
            Assert.Equal(new[] { "Updating  /  MB", "Updating 0 / 3 MB" }, texts.Take(2));
            Assert.Equal("Updating 3 / 3 MB", texts.Last());
            Assert.Equal("LoadDataTheard1", pm.m_LoadSettingThread.Name);
            Assert.Equal("P100200300400500", BootTests.String675());
            Assert.Equal("patched", GData.dataLoadManager.LoadObject("THSGUIEx/Any/Hello").GetComponent<UILabel>().text);
            Assert.Contains("sound 404", log);

            Assert.True(g.RunUntil(() => MainScreenControll.g_Instance != null));
            Assert.Equal("P100200300400500", FB.AppId);
            Assert.False(pm.gameObject.activeSelf);
        }
    }

    [Fact]
    public void Patch_BadSettingCrcRefused_MaintainKeepsFromLogin()
    {
        using (GameHarness g = new GameHarness())
        {
            g.Start();
            string log;
            PatcherMainObject pm = Patch(g, true, out log, new List<string>());
            // The retry after restoring the file still applies the patched setting.
            Assert.Equal("P100200300400500", BootTests.String675());
            Assert.Equal(1, pm.m_nIsMaintain);

            // With maintain set, the title task runs but no player reaches the server and the main
            // screen never appears.
            Assert.True(g.RunUntil(() => GData.taskScheduler != null && GData.TryGetTask(TaskType.TitleTask)));
            g.Frame(100);
            Assert.Empty(g.Server.m_Players);
            Assert.True(MainScreenControll.g_Instance == null);
        }
    }
}
