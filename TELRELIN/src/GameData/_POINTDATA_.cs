/*
 * Holds stage points loaded from a table and indexes each one as it is constructed: by group for
 * map lookups, and in a set when day_clear is positive. The constructor also merges raid and
 * normal monsters into one list with a matching probability list. Load must clear both indexes
 * before the shared loader runs, because the constructors only add to them.
 */
namespace TELRELIN.GameData
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class _POINTDATA_ : _GAMEDATA_<_POINTDATA_>
    {
        public const uint TUTORIAL_POINT = 100;
        public const uint TUTORIAL_POINT2 = 101;
        public const uint TUTORIAL_POINT3 = 102;
        /// <summary>
        /// The key is group * 2^32 + id, so one group's points sort together by id.
        /// </summary>
        protected static SortedList<ulong, _POINTDATA_> g_PointGroup = new SortedList<ulong, _POINTDATA_>();
        public uint uBeforeDialog1;
        public uint uBeforeDialog2;
        public bool ComplexDraw;
        public string pBackground;
        public string pName;
        public int nAp;
        public int nExp;
        public int nMoney;
        public uint uGroup;
        public uint uOpen;
        public uint[] uBoss;
        public uint[] uChief;
        public uint[] uMonster;
        public int nDayClear;
        public int[] nRound;
        public int[] nProb;
        public uint uAfterDialog1;
        public uint uAfterDialog2;
        public int[] nRuneProb;
        public uint[] uBonusLink;
        public static HashSet<_POINTDATA_> g_DailyClear = new HashSet<_POINTDATA_>();

        public _POINTDATA_()
        {
            this.pName = _GAMEDATA_<uint, _POINTDATA_>.GetString("name");
            this.pBackground = _GAMEDATA_<uint, _POINTDATA_>.GetString("background");
            this.nMoney = _GAMEDATA_<uint, _POINTDATA_>.GetInt("money");
            this.nExp = _GAMEDATA_<uint, _POINTDATA_>.GetInt("exp");
            this.nAp = _GAMEDATA_<uint, _POINTDATA_>.GetInt("ap");
            this.uGroup = _GAMEDATA_<uint, _POINTDATA_>.GetUInt("group");
            this.uOpen = _GAMEDATA_<uint, _POINTDATA_>.GetUInt("open");
            this.nDayClear = _GAMEDATA_<uint, _POINTDATA_>.GetInt("day_clear");
            this.ComplexDraw = _GAMEDATA_<uint, _POINTDATA_>.GetInt("complex_draw", 0) == 1;
            this.nRound = _GAMEDATA_<uint, _POINTDATA_>.GetIntArray("round");
            this.uBoss = _GAMEDATA_<uint, _POINTDATA_>.GetUIntArray("boss");
            this.uChief = _GAMEDATA_<uint, _POINTDATA_>.GetUIntArray("chief");
            this.uBeforeDialog1 = _GAMEDATA_<uint, _POINTDATA_>.GetUInt("before_dialog1");
            this.uBeforeDialog2 = _GAMEDATA_<uint, _POINTDATA_>.GetUInt("before_dialog2");
            this.uAfterDialog1 = _GAMEDATA_<uint, _POINTDATA_>.GetUInt("after_dialog1");
            this.uAfterDialog2 = _GAMEDATA_<uint, _POINTDATA_>.GetUInt("after_dialog2");
            this.nRuneProb = _GAMEDATA_<uint, _POINTDATA_>.GetintToArray("rune_prob", 6);
            this.uBonusLink = _GAMEDATA_<uint, _POINTDATA_>.GetUIntArray("bonus_link");
            // Raid monsters come first, so the explicit raid_prob values line up with them.
            List<uint> monsters = new List<uint>(_GAMEDATA_<uint, _POINTDATA_>.GetUIntArray("raid_monster"));
            monsters.AddRange(_GAMEDATA_<uint, _POINTDATA_>.GetUIntArray("monster"));
            List<int> probs = new List<int>(_GAMEDATA_<uint, _POINTDATA_>.GetIntArray("raid_prob"));
            // Whatever raid_prob leaves of 100 is split evenly, using integer division, over the
            // monsters that have no value. With raid probs [20], one raid monster and three normal
            // monsters, 80 / 3 = 26, so nProb is [20, 26, 26, 26] and 2 is lost. If raid_prob has
            // as many entries as there are monsters, or more, nothing is added and the arrays can
            // differ in length.
            int remaining = 100;
            foreach (int prob in probs)
            {
                remaining -= prob;
            }
            if (probs.Count < monsters.Count)
            {
                remaining /= monsters.Count - probs.Count;
            }
            while (probs.Count < monsters.Count)
            {
                probs.Add(remaining);
            }
            this.uMonster = monsters.ToArray();
            this.nProb = probs.ToArray();
            if (this.uGroup > 0)
            {
                // Points in group 0 are left out of the map index. The ulong multiply keeps a
                // large group from overflowing: group 2 with id 15 gives key 0x20000000F.
                g_PointGroup.Add((this.uGroup * 0x100000000UL) + base.id, this);
            }
            if (this.nDayClear > 0)
            {
                g_DailyClear.Add(this);
            }
        }

        public static void Load(List<Hashtable> Data_list)
        {
            // Without this, a reload would throw on a repeated group key and keep stale points in
            // the daily set.
            g_PointGroup.Clear();
            g_DailyClear.Clear();
            _GAMEDATA_<_POINTDATA_>.Load(Data_list);
        }

        /// <summary>
        /// Returns the group's points ordered by id, covering every id from 0 to 0xFFFFFFFF.
        /// </summary>
        public static List<_POINTDATA_> GetMapData(uint group) =>
            BinarySearchList.RangeValue<ulong, _POINTDATA_>(g_PointGroup, group * 0x100000000UL, (group * 0x100000000UL) + 0xffffffffUL);
    }
}
