/*
 * Loads vestige entries, indexes them by group and tracks the highest group and id seen. Each
 * constructor adds its row under group * 0x10000 + id and raises MaxGroup and MaxID, unless
 * open_time is "9". GetDegressDataList returns one group's entries in id order, and Load resets
 * the index and both totals first.
 */
namespace TELRELIN.GameData
{
    using System.Collections;
    using System.Collections.Generic;

    public class _VESTIGESDATA_ : _GAMEDATA_<_VESTIGESDATA_>
    {
        public const uint AWARD = 1;
        public const uint STORY = 10;
        public const uint ISLAND_STORY = 11;
        public const uint MAIN_STORY = 101;
        public const uint ACTIVITY = 1001;
        public const uint WORLD_BOSS = 4000;
        public const uint ISLAND = 10001;
        protected static uint g_MaxGroup;
        protected static SortedList<uint, _VESTIGESDATA_> g_VestigesGroups = new SortedList<uint, _VESTIGESDATA_>();
        protected static uint g_MaxID;
        public string pAtlas;
        public string pBackground;
        public string pBookName;
        public string pOpenTime;
        public string pSprite;
        public string pVestigesName;
        public uint uGroup;
        public uint[] uOpenHero;
        public uint uOpenLevel;
        public uint[] uOpenPoint;

        public _VESTIGESDATA_()
        {
            this.pVestigesName = _GAMEDATA_<uint, _VESTIGESDATA_>.GetString("name");
            this.pBookName = _GAMEDATA_<uint, _VESTIGESDATA_>.GetString("book");
            this.pAtlas = _GAMEDATA_<uint, _VESTIGESDATA_>.GetString("atlas");
            this.pSprite = _GAMEDATA_<uint, _VESTIGESDATA_>.GetString("sprite");
            this.pBackground = _GAMEDATA_<uint, _VESTIGESDATA_>.GetString("background");
            this.uGroup = _GAMEDATA_<uint, _VESTIGESDATA_>.GetUInt("group");
            this.uOpenLevel = _GAMEDATA_<uint, _VESTIGESDATA_>.GetUInt("open_level");
            this.uOpenHero = _GAMEDATA_<uint, _VESTIGESDATA_>.GetUIntArray("open_hero");
            this.uOpenPoint = _GAMEDATA_<uint, _VESTIGESDATA_>.GetUIntArray("open_point");
            this.pOpenTime = _GAMEDATA_<uint, _VESTIGESDATA_>.GetString("open_time");
            // A row whose open_time is "9" is still built, but it is left out of the index and out
            // of both totals.
            if (this.pOpenTime != "9")
            {
                // Group 3 with id 12 gives 0x3000C. Ids of 0x10000 or more run into the next
                // group's range, and a repeated key throws.
                g_VestigesGroups.Add((this.uGroup * 0x10000) + base.id, this);
                if (this.uGroup > g_MaxGroup)
                {
                    g_MaxGroup = this.uGroup;
                }
                if (base.id > g_MaxID)
                {
                    g_MaxID = base.id;
                }
            }
        }

        /// <summary>
        /// Both totals count only indexed rows.
        /// </summary>
        public static uint MaxGroup =>
            g_MaxGroup;

        public static uint MaxID =>
            g_MaxID;

        /// <summary>
        /// Degree 3 covers keys 0x30000 to 0x3FFFF, returned in id order.
        /// </summary>
        public static List<_VESTIGESDATA_> GetDegressDataList(uint uDegree) =>
            BinarySearchList.RangeValue<uint, _VESTIGESDATA_>(g_VestigesGroups, ((uDegree * 0x10000) + 0), ((uDegree * 0x10000) + 0xffff));

        public static void Load(List<Hashtable> Data_list)
        {
            // Both totals must be reset before loading because the constructors only ever raise
            // them.
            g_MaxGroup = 0;
            g_MaxID = 0;
            // Without clearing, a reload would throw on the first repeated key.
            g_VestigesGroups.Clear();
            _GAMEDATA_<_VESTIGESDATA_>.Load(Data_list);
        }
    }
}
