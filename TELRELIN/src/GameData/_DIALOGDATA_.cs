/*
 * Holds dialog lines loaded from a table, giving every line of one dialog id a key in that id's
 * own block of 65536 keys. Load resets the running counter and passes MakeKey to the shared
 * loader, which builds each row through the constructor. Range later returns one dialog's lines in
 * load order.
 */
namespace TELRELIN.GameData
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class _DIALOGDATA_ : _GAMEDATA_<_DIALOGDATA_>
    {
        public const int POS_LEFT = 1;
        public const int POS_RIGHT = 2;
        public const int POS_CENTER = 3;
        private static uint m_qLastKey;
        protected static _GAMEDATA_<uint, _DIALOGDATA_>.KeyFunc m_KeyFunc;
        private static _GAMEDATA_<uint, _DIALOGDATA_>.KeyFunc m_CachedKeyFunc;
        public string pAtlas;
        public string pBackground;
        public string pName;
        public string pSprite;
        public string pText;
        public string pTitle;
        public uint uGroup;
        public int nPos;

        static _DIALOGDATA_()
        {
            m_qLastKey = 0;
            if (m_CachedKeyFunc == null)
            {
                m_CachedKeyFunc = new _GAMEDATA_<uint, _DIALOGDATA_>.KeyFunc(_DIALOGDATA_.MakeKey);
            }
            m_KeyFunc = m_CachedKeyFunc;
        }

        public _DIALOGDATA_()
        {
            this.uGroup = _GAMEDATA_<uint, _DIALOGDATA_>.GetUInt("id");
            this.pTitle = _GAMEDATA_<uint, _DIALOGDATA_>.GetString("title");
            this.pBackground = _GAMEDATA_<uint, _DIALOGDATA_>.GetString("background");
            this.pAtlas = _GAMEDATA_<uint, _DIALOGDATA_>.GetString("atlas");
            this.pSprite = _GAMEDATA_<uint, _DIALOGDATA_>.GetString("sprite");
            this.nPos = _GAMEDATA_<uint, _DIALOGDATA_>.GetInt("pos");
            this.pName = _GAMEDATA_<uint, _DIALOGDATA_>.GetString("name");
            this.pText = _GAMEDATA_<uint, _DIALOGDATA_>.GetString("text");
        }

        /// <summary>
        /// The key is id * 0x10000 for the first row of an id and the previous key plus one for
        /// each following row with that id, so ids 3, 3, 3 give 0x30000, 0x30001 and 0x30002. An id
        /// of 0 gives key 0 and returns false. Rows of one id must be consecutive, or the count
        /// restarts at id * 0x10000.
        /// </summary>
        private static bool MakeKey(out uint key)
        {
            key = _GAMEDATA_<uint, _DIALOGDATA_>.GetUInt("id") * 0x10000;
            if (key == 0x00)
            {
                return false;
            }
            if (m_qLastKey / 0x10000 == key / 0x10000)
            {
                key = (m_qLastKey = m_qLastKey + 1);
            }
            else
            {
                m_qLastKey = key;
            }
            return true;
        }

        public static void Load(List<Hashtable> Data_list)
        {
            // Without this reset, a reload whose first id matched the id the last load ended on
            // would continue the old count.
            m_qLastKey = 0;
            _GAMEDATA_<uint, _DIALOGDATA_>.Load(Data_list, m_KeyFunc);
        }

        /// <summary>
        /// Id 3 covers keys 0x30000 to 0x3FFFF, which includes every key MakeKey can give that id.
        /// </summary>
        public static List<_DIALOGDATA_> Range(uint id) =>
            _GAMEDATA_<uint, _DIALOGDATA_>.RangeData(id * 0x10000, (id * 0x10000) + 0xffff);

        public enum DialogType : byte
        {
            None = 0,
            Talk = 1,
            Gift_Normal = 2,
            Gift_Favorite = 3,
            Num = 4
        }
    }
}
