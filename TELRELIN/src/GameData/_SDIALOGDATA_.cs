/*
 * Indexes scripted dialog lines by group so a whole conversation can be fetched at once. Each
 * constructed row adds itself to DialogCollection under group * 2^32 + id, and Load clears that
 * index before a new table. GetDialog returns every line whose key falls in one group's range.
 */
namespace TELRELIN.GameData
{
    using System.Collections;
    using System.Collections.Generic;

    public class _SDIALOGDATA_ : _GAMEDATA_<_SDIALOGDATA_>
    {
        protected static SortedList<ulong, _SDIALOGDATA_> DialogCollection = new SortedList<ulong, _SDIALOGDATA_>();
        public uint uGroup;
        public uint uOrder;
        public string pAtlas;
        public string pSprite;
        public byte cShy;
        public byte cTpos;
        public byte cHorizontal;
        public string pCaller;
        public string pContent;

        public _SDIALOGDATA_()
        {
            this.uGroup = _GAMEDATA_<uint, _SDIALOGDATA_>.GetUInt("group");
            this.uOrder = _GAMEDATA_<uint, _SDIALOGDATA_>.GetUInt("order");
            this.pAtlas = _GAMEDATA_<uint, _SDIALOGDATA_>.GetString("atlas");
            this.pSprite = _GAMEDATA_<uint, _SDIALOGDATA_>.GetString("sprite");
            this.cShy = _GAMEDATA_<uint, _SDIALOGDATA_>.GetByte("shy");
            this.cTpos = _GAMEDATA_<uint, _SDIALOGDATA_>.GetByte("tpos");
            this.cHorizontal = _GAMEDATA_<uint, _SDIALOGDATA_>.GetByte("horizontal");
            this.pCaller = _GAMEDATA_<uint, _SDIALOGDATA_>.GetString("caller");
            this.pContent = _GAMEDATA_<uint, _SDIALOGDATA_>.GetString("content");
            // Every row is indexed, group 0 included; the same group and id twice throws.
            DialogCollection.Add((this.uGroup * 0x100000000UL) + base.id, this);
        }

        public static void Load(List<Hashtable> Data_list)
        {
            if (Data_list != null)
            {
                // Only a non-null table clears the index, so a null Data_list leaves the previous
                // lines in place.
                DialogCollection.Clear();
            }
            _GAMEDATA_<_SDIALOGDATA_>.Load(Data_list);
        }

        /// <summary>
        /// Lines come back ordered by row id, the low half of the key, not by uOrder; group 4
        /// covers keys 0x400000000 to 0x4FFFFFFFF.
        /// </summary>
        public static List<_SDIALOGDATA_> GetDialog(uint uDialogID) =>
            BinarySearchList.RangeValue<ulong, _SDIALOGDATA_>(DialogCollection, uDialogID * 0x100000000UL, (uDialogID * 0x100000000UL) + 0xffffffffUL);
    }
}
