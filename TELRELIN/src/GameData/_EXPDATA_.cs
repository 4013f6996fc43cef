namespace TELRELIN.GameData
{
    /// <summary>
    /// Hero exp table: row id is the level, exp the total exp at which that level starts.
    /// </summary>
    public class _EXPDATA_ : _GAMEDATA_<_EXPDATA_>
    {
        public static _EXPDATA_ g_HeroExp = new _EXPDATA_();
        public long lExp;

        public _EXPDATA_()
        {
            this.lExp = _GAMEDATA_<uint, _EXPDATA_>.GetInt("exp");
        }

        /// <summary>
        /// Level 0 starts at 0; a level past the table is never reached (long.MaxValue).
        /// </summary>
        public long GetExp(byte cLevel)
        {
            _EXPDATA_ data = _GAMEDATA_<uint, _EXPDATA_>.GetData(cLevel);
            if (data != null)
            {
                return data.lExp;
            }
            return (cLevel == 0) ? 0 : long.MaxValue;
        }

        public byte FindLevel(long exp)
        {
            byte cLevel = 1;
            foreach (_EXPDATA_ data in _GAMEDATA_<uint, _EXPDATA_>.m_datas.Values)
            {
                if (data.lExp > exp)
                {
                    break;
                }
                cLevel = (byte) data.id;
            }
            return cLevel;
        }
    }
}
