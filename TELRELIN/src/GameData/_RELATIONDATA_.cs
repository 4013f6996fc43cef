/*
 * Finds which relations a hero list unlocks: a relation opens when every hero id it lists appears
 * in the given list.
 */
namespace TELRELIN.GameData
{
    using System;
    using System.Collections.Generic;

    public class _RELATIONDATA_ : _GAMEDATA_<_RELATIONDATA_>
    {
        public uint[] Heros;

        public _RELATIONDATA_()
        {
            this.Heros = _GAMEDATA_<uint, _RELATIONDATA_>.GetUIntArray("Hero");
        }

        /// <summary>
        /// Counts how many of the listed heroes are found in Heros and compares that with the array
        /// length. A relation with no heroes therefore always opens, and a hero listed twice only
        /// needs to be present once.
        /// </summary>
        public static bool IsOpenRelation(_RELATIONDATA_ data, List<uint> Heros)
        {
            int count = 0;
            foreach (uint heroId in data.Heros)
            {
                if (Heros.Contains(heroId))
                {
                    count++;
                }
            }
            return (count == data.Heros.Length);
        }

        public static List<_RELATIONDATA_> GetOpenRelation(List<uint> Heros)
        {
            List<_RELATIONDATA_> list = new List<_RELATIONDATA_>();
            // Scans every loaded relation in key order.
            foreach (_RELATIONDATA_ relation in _GAMEDATA_<uint, _RELATIONDATA_>.m_datas.Values)
            {
                if (IsOpenRelation(relation, Heros))
                {
                    list.Add(relation);
                }
            }
            return list;
        }
    }
}
