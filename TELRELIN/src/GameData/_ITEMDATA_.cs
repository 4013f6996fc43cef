/*
 * Holds one item-table row, its fields read by column name from static getters of _GAMEDATA_<uint,
 * _ITEMDATA_>. DB_ITEM_DATA.ItemData fetches a row by item ID.
 */
namespace TELRELIN.GameData
{
    public class _ITEMDATA_ : _GAMEDATA_<_ITEMDATA_>
    {
        // cType 9 is a hero card: its art is in the hero atlas.
        public const byte HERO_CARD = 9;
        public string pName;
        public string pComment;
        public string pAtlas;
        public string pSprite;
        public byte cType;
        /// <summary>
        /// True only when the stack column reads exactly 1; any other value, 2 included, counts as
        /// not stackable.
        /// </summary>
        public bool IsStack;
        public int nMoney;
        public uint uValue;

        public _ITEMDATA_()
        {
            this.pName = _GAMEDATA_<uint, _ITEMDATA_>.GetString("name");
            this.pComment = _GAMEDATA_<uint, _ITEMDATA_>.GetString("comment");
            this.pAtlas = _GAMEDATA_<uint, _ITEMDATA_>.GetString("atlas");
            this.pSprite = _GAMEDATA_<uint, _ITEMDATA_>.GetString("sprite");
            this.cType = _GAMEDATA_<uint, _ITEMDATA_>.GetByte("type");
            this.IsStack = _GAMEDATA_<uint, _ITEMDATA_>.GetInt("stack") == 1;
            this.nMoney = _GAMEDATA_<uint, _ITEMDATA_>.GetInt("money");
            this.uValue = _GAMEDATA_<uint, _ITEMDATA_>.GetUInt("value");
        }
    }
}
