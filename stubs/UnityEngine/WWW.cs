// Stands in for the engine's WWW (HTTP GET on a background task) and AssetBundle (a zip file of text assets and prefabs).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient s_Client = new HttpClient();

        private volatile bool m_bDone;
        private volatile float m_fProgress;
        private byte[] m_Bytes;
        private string m_Error;
        private AssetBundle m_Bundle;

        public WWW(string url) : this(url, 0u) { }

        private WWW(string url, uint crc)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage res = await s_Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                    {
                        if (!res.IsSuccessStatusCode)
                        {
                            m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
                            return;
                        }
                        long nTotal = res.Content.Headers.ContentLength ?? 0;
                        MemoryStream ms = new MemoryStream();
                        using (Stream s = await res.Content.ReadAsStreamAsync())
                        {
                            byte[] buf = new byte[16384];
                            int n;
                            while ((n = await s.ReadAsync(buf, 0, buf.Length)) > 0)
                            {
                                ms.Write(buf, 0, n);
                                if (nTotal > 0)
                                {
                                    m_fProgress = Math.Min(0.99f, (float)ms.Length / nTotal);
                                }
                            }
                        }
                        byte[] data = ms.ToArray();
                        if (crc != 0)
                        {
                            Ionic.Crc.CRC32 c = new Ionic.Crc.CRC32();
                            c.SlurpBlock(data, 0, data.Length);
                            if ((uint)c.Crc32Result != crc)
                            {
                                m_Error = "CRC Mismatch. Provided " + crc + ", calculated " + (uint)c.Crc32Result;
                                return;
                            }
                        }
                        m_Bytes = data;
                    }
                }
                catch (Exception e)
                {
                    m_Error = e.Message;
                }
                finally
                {
                    m_fProgress = 1f;
                    m_bDone = true;
                }
            });
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            // The version is ignored and nothing is cached, so each call downloads again, while
            // Unity reuses a cached copy of the same version.
            return new WWW(url, crc);
        }

        public bool isDone { get { return m_bDone; } }
        public float progress { get { return m_fProgress; } }
        public string error { get { return m_bDone ? m_Error : null; } }
        public string text { get { return m_bDone && m_Bytes != null ? Decode(m_Bytes) : string.Empty; } }

        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && m_bDone && m_Bytes != null)
                {
                    m_Bundle = AssetBundle.FromZip(m_Bytes);
                }
                return m_Bundle;
            }
        }

        internal static string Decode(byte[] data)
        {
            string s = Encoding.UTF8.GetString(data);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }
    }

    public class AssetBundle : Object
    {
        private Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

        internal static AssetBundle FromZip(byte[] data)
        {
            AssetBundle bundle = new AssetBundle();
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.Name.Length == 0)
                        {
                            continue;
                        }
                        MemoryStream ms = new MemoryStream();
                        using (Stream s = e.Open())
                        {
                            s.CopyTo(ms);
                        }
                        string name = Path.GetFileNameWithoutExtension(e.Name);
                        bundle.m_Assets[name] = Resources.MakeAsset(name, Path.GetExtension(e.Name), ms.ToArray());
                    }
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
            return bundle;
        }

        public Object[] LoadAll()
        {
            return new List<Object>(m_Assets.Values).ToArray();
        }

        public Object Load(string name)
        {
            Object o;
            return m_Assets.TryGetValue(Path.GetFileNameWithoutExtension(name), out o) ? o : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // The flag is ignored and only this bundle's table is emptied. In Unity, true also
            // destroys objects already loaded from the bundle.
            m_Assets.Clear();
        }
    }
}
