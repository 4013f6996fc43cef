/*
 * Builds one bundle record from a line already split into fields. Parse leaves Link unset.
 */
using UnityEngine;

namespace TELRELIN
{
    // version.txt bundle line: name<TAB>version<TAB>crc<TAB>size
    public class AssetBundleInfo
    {
        public string Filename;
        public int VersionNum;
        public uint CRC;
        public int Size;
        public WWW Link;

        public static AssetBundleInfo Parse(string[] entries)
        {
            AssetBundleInfo info = new AssetBundleInfo();
            // Any field count other than four, or any number that fails to parse, gives null.
            // Filename is set only after every check passes.
            if (entries.Length != 4 ||
                !int.TryParse(entries[1], out info.VersionNum) ||
                !uint.TryParse(entries[2], out info.CRC) ||
                !int.TryParse(entries[3], out info.Size))
            {
                return null;
            }
            info.Filename = entries[0];
            return info;
        }
    }
}
