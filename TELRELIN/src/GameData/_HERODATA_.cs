/*
 * Turns each hero-table row into public fields, read by column name from static getters of
 * _GAMEDATA_<uint, _HERODATA_> in the parameterless constructor. Three static helpers turn a type,
 * element or rank byte into a prefixed name. DB_HERO_DATA looks rows up by heroID and builds its
 * level cap, stats, combine exp and combine cost from them.
 */
namespace TELRELIN.GameData
{
    /// <summary>
    /// Hero table: art, base type/element/rank, level cap at the base rank, stats at level 1 and
    /// their growth per level, first skill, and what the hero gives and costs as combine food.
    /// </summary>
    public class _HERODATA_ : _GAMEDATA_<_HERODATA_>
    {
        public string pName;
        public string pAtlas;
        public string pSprite;
        public float fScale;
        public byte cType;
        public byte cElement;
        public byte cRank;
        /// <summary>
        /// DB_HERO_DATA.GetLevelLimit adds RANK_LEVEL to this for each rank the hero has above
        /// cRank.
        /// </summary>
        public byte cMaxLevel;
        /// <summary>
        /// These are level-1 values. Each level above adds the matching Up field, and
        /// DB_HERO_DATA.GetAttr then scales the sum by a rank and element rate.
        /// </summary>
        public int nHP;
        public int nATK;
        public int nResume;
        public int nHPUp;
        public int nATKUp;
        public int nResumeUp;
        public uint uSkill;
        /// <summary>
        /// GetCombineExp multiplies nExp by the food's level. GetNeedMoney multiplies nMoney by the
        /// level of the hero it is called on and by the food count.
        /// </summary>
        public int nExp;
        public int nMoney;

        public _HERODATA_()
        {
            // No row is passed in: every field comes from a static getter that is given only a
            // column name.
            this.pName = _GAMEDATA_<uint, _HERODATA_>.GetString("name");
            this.pAtlas = _GAMEDATA_<uint, _HERODATA_>.GetString("atlas");
            this.pSprite = _GAMEDATA_<uint, _HERODATA_>.GetString("sprite");
            this.fScale = _GAMEDATA_<uint, _HERODATA_>.GetFloat("scale");
            this.cType = _GAMEDATA_<uint, _HERODATA_>.GetByte("type");
            this.cElement = _GAMEDATA_<uint, _HERODATA_>.GetByte("element");
            this.cRank = _GAMEDATA_<uint, _HERODATA_>.GetByte("rank");
            this.cMaxLevel = _GAMEDATA_<uint, _HERODATA_>.GetByte("max_level");
            this.nHP = _GAMEDATA_<uint, _HERODATA_>.GetInt("hp");
            this.nATK = _GAMEDATA_<uint, _HERODATA_>.GetInt("atk");
            this.nResume = _GAMEDATA_<uint, _HERODATA_>.GetInt("resume");
            this.nHPUp = _GAMEDATA_<uint, _HERODATA_>.GetInt("hp_up");
            this.nATKUp = _GAMEDATA_<uint, _HERODATA_>.GetInt("atk_up");
            this.nResumeUp = _GAMEDATA_<uint, _HERODATA_>.GetInt("resume_up");
            this.uSkill = _GAMEDATA_<uint, _HERODATA_>.GetUInt("skill");
            this.nExp = _GAMEDATA_<uint, _HERODATA_>.GetInt("exp");
            this.nMoney = _GAMEDATA_<uint, _HERODATA_>.GetInt("money");
        }

        /// <summary>
        /// Appends the byte in decimal with no padding, so 3 gives "HeroType3" and 12 gives
        /// "HeroType12".
        /// </summary>
        public static string GetHeroType(byte cType) =>
            "HeroType" + cType.ToString();

        public static string GetHeroElement(byte cElement) =>
            "HeroElement" + cElement.ToString();

        public static string GetHeroRankFrame(byte cRank) =>
            "RankFrame" + cRank.ToString();
    }
}
