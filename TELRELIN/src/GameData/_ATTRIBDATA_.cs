namespace TELRELIN.GameData
{
    /// <summary>
    /// Row id rank * 10 + element: percent rates on a hero's stats; DB_HERO_DATA.GetAttr also
    /// returns the computed stats in this shape.
    /// </summary>
    public class _ATTRIBDATA_ : _GAMEDATA_<_ATTRIBDATA_>
    {
        public int nMaxHP;
        public int nATK;
        public int nResume;

        public _ATTRIBDATA_()
        {
            this.nMaxHP = _GAMEDATA_<uint, _ATTRIBDATA_>.GetInt("hp");
            this.nATK = _GAMEDATA_<uint, _ATTRIBDATA_>.GetInt("atk");
            this.nResume = _GAMEDATA_<uint, _ATTRIBDATA_>.GetInt("resume");
        }
    }
}
