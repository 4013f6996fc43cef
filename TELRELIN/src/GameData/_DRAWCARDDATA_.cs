/*
 * Turns a probability table into eight draw records, one per probability column, and publishes
 * them through static fields. Load discards the old records and counts the rows that have a prob0
 * column to size each record's nProbs. It then walks the rows again, so that row r's prob0 through
 * prob7 values land at position r in records 0 through 7.
 */
namespace TELRELIN.GameData
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class _DRAWCARDDATA_ : _GAMEDATA_<_DRAWCARDDATA_>
    {
        public const int FREE_DRAW = 1;
        public const int POINT_DRAW = 2;
        public const int SPECIAL_DRAW = 3;
        public const byte RARE_RANK = 4;
        public int[] nProbs;
        public static _DRAWCARDDATA_ g_Hero;
        public static _DRAWCARDDATA_ g_Rank;
        public static _DRAWCARDDATA_ g_PointOneDraw;
        public static _DRAWCARDDATA_ g_PointTenDraw;
        public static _DRAWCARDDATA_ g_FreeOneDraw;
        public static _DRAWCARDDATA_ g_FreeTenDraw;
        public static _DRAWCARDDATA_ g_SpecialOneDraw;
        public static _DRAWCARDDATA_ g_SpecialTenDraw;

        public static void Load(List<Hashtable> Data_list)
        {
            int index;
            if (Data_list != null)
            {
                // Old records are marked invalid before the list is dropped, so any code still
                // holding one sees m_Valid as false.
                if (_GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas != null)
                {
                    foreach (_DRAWCARDDATA_ data in _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas.Values)
                    {
                        data.m_Valid = false;
                    }
                    _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas.Clear();
                }
                _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas = new SortedList<uint, _DRAWCARDDATA_>();
                // Rows without a prob0 column are not counted. Rows whose prob0 is 0 are counted
                // here but skipped below, which leaves zeros at the end of nProbs: with prob0
                // values 5, 0 and 7, record 0 gets [5, 7, 0].
                int rowCount = 0;
                foreach (Hashtable row in Data_list)
                {
                    if (row.Contains("prob0"))
                    {
                        rowCount++;
                    }
                }
                // Keys 0 to 7 in a SortedList make Values[i] the record with key i, which the
                // column loop and the static assignments below rely on.
                for (index = 0; index < 8; index++)
                {
                    _DRAWCARDDATA_ card = new _DRAWCARDDATA_();
                    card.id = (uint) index;
                    card.nProbs = new int[rowCount];
                    _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas.Add((uint) index, card);
                }
                int column = 0;
                foreach (Hashtable table in Data_list)
                {
                    _GAMEDATA_<uint, _DRAWCARDDATA_>.m_Table = table;
                    if (_GAMEDATA_<uint, _DRAWCARDDATA_>.GetUInt("prob0") == 0)
                    {
                        continue;
                    }
                    for (index = 0; index < 8; index++)
                    {
                        _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas.Values[index].nProbs[column] = _GAMEDATA_<uint, _DRAWCARDDATA_>.GetInt("prob" + index.ToString());
                    }
                    column++;
                }
                // Index to field: 0 is hero, 1 is rank, 2 and 3 are free one and ten, 4 and 5 are
                // point one and ten, and 6 and 7 are special one and ten.
                g_Hero = _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas.Values[0];
                g_Rank = _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas.Values[1];
                g_PointOneDraw = _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas.Values[4];
                g_PointTenDraw = _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas.Values[5];
                g_FreeOneDraw = _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas.Values[2];
                g_FreeTenDraw = _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas.Values[3];
                g_SpecialOneDraw = _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas.Values[6];
                g_SpecialTenDraw = _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas.Values[7];
            }
        }
    }
}
