namespace TELRELIN.GameData
{
    /// <summary>
    /// Hero skills, a row per skill level; next is the row of the level above (0 at the top).
    /// </summary>
    public class _MAGICDATA_ : _GAMEDATA_<_MAGICDATA_>
    {
        public string pName;
        public byte cLevel;
        public uint uNext;

        public _MAGICDATA_()
        {
            this.pName = _GAMEDATA_<uint, _MAGICDATA_>.GetString("name");
            this.cLevel = _GAMEDATA_<uint, _MAGICDATA_>.GetByte("level");
            this.uNext = _GAMEDATA_<uint, _MAGICDATA_>.GetUInt("next");
        }
    }
}
