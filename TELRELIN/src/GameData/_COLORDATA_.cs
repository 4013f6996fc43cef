namespace TELRELIN.GameData
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Hero skins by element, each from a rank up: keyed hero * 65536 + element * 256 + rank.
    /// </summary>
    public class _COLORDATA_ : _GAMEDATA_<_COLORDATA_>
    {
        public string pAtlas;
        public string pSprite;

        public _COLORDATA_()
        {
            this.pAtlas = _GAMEDATA_<uint, _COLORDATA_>.GetString("atlas");
            this.pSprite = _GAMEDATA_<uint, _COLORDATA_>.GetString("sprite");
        }

        private static bool MakeKey(out uint key)
        {
            key = (_GAMEDATA_<uint, _COLORDATA_>.GetUInt("hero") * 0x10000) + (_GAMEDATA_<uint, _COLORDATA_>.GetUInt("element") * 0x100) + _GAMEDATA_<uint, _COLORDATA_>.GetUInt("rank");
            return true;
        }

        public static void Load(List<Hashtable> Data_list)
        {
            _GAMEDATA_<uint, _COLORDATA_>.Load(Data_list, MakeKey);
        }

        /// <summary>
        /// The skin of that hero and element with the highest starting rank not above rank.
        /// </summary>
        public static _COLORDATA_ Range(uint heroID, byte element, byte rank)
        {
            uint key = (heroID * 0x10000) + ((uint) element * 0x100);
            List<_COLORDATA_> list = _GAMEDATA_<uint, _COLORDATA_>.RangeData(key, key + rank);
            return (list.Count > 0) ? list[list.Count - 1] : null;
        }
    }
}
