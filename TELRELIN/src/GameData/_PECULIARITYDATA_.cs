/*
 * Describes a peculiarity read from one table row: a name, type, element, three rule slots and a
 * grid of parameters. The constants hold a texture path and two name prefixes.
 */
namespace TELRELIN.GameData
{
    public class _PECULIARITYDATA_ : _GAMEDATA_<_PECULIARITYDATA_>
    {
        public const string pPecWeekRoute = "THSGUIEx/Texture/01_TextureAltas/AdventurerScreen/AdventurerSmallUI";
        public const string pPecTypeName = "SmallIcon_";
        public const string pPecWeekName = "PecuiliarityArri";
        public byte cType;
        public byte cElement;
        public _PECULIARITYDATA_.Rule[] cRule;
        public int[,] nParam;
        public string pCommon;
        public string pName;

        public _PECULIARITYDATA_()
        {
            this.pName = _GAMEDATA_<uint, _PECULIARITYDATA_>.GetString("name");
            this.cType = _GAMEDATA_<uint, _PECULIARITYDATA_>.GetByte("type");
            this.cElement = _GAMEDATA_<uint, _PECULIARITYDATA_>.GetByte("element");
            // Each rule byte is cast to Rule with no range check, so 0 or any unlisted number
            // passes through as an unnamed Rule value.
            this.cRule = new _PECULIARITYDATA_.Rule[] { (_PECULIARITYDATA_.Rule) _GAMEDATA_<uint, _PECULIARITYDATA_>.GetByte("rule1"), (_PECULIARITYDATA_.Rule) _GAMEDATA_<uint, _PECULIARITYDATA_>.GetByte("rule2"), (_PECULIARITYDATA_.Rule) _GAMEDATA_<uint, _PECULIARITYDATA_>.GetByte("rule3") };
            // Reads a 3 by 3 grid whose column names are built from the pattern with two indices.
            this.nParam = _GAMEDATA_<uint, _PECULIARITYDATA_>.GetIntToArray2("param{0}_{1}", 3, 3);
            this.pCommon = _GAMEDATA_<uint, _PECULIARITYDATA_>.GetString("common");
        }

        public enum Rule
        {
            AttrRate = 1,
            CondHP = 2,
            Reduce = 3,
            AvoidDead = 4,
            CondEliminate = 5,
            Change = 6,
            Resume = 7,
            Gain = 8,
            CondHeroElement = 9,
            CondHeroType = 10
        }
    }
}
