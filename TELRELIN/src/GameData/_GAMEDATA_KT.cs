/*
 * Gives each setting class a static table of its records, sorted by key, and the means to build
 * them. For each row Hashtable, Load sets the shared m_Table cursor, asks a key function for the
 * key, stores it in g_NewID and calls new T(). The base constructor copies that key into id. The
 * subclass constructor then reads its columns through the static getters, which all read m_Table.
 * Records can be looked up by key, by index or by key range.
 */
namespace TELRELIN.GameData
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// One setting table: rows keyed by K in a sorted list; a row's constructor reads its columns
    /// from m_Table through the static getters.
    /// </summary>
    public class _GAMEDATA_<K, T> where T : _GAMEDATA_<K, T>, new()
    {
        /// <summary>
        /// Returns false to skip the row. The key comes from the current m_Table.
        /// </summary>
        public delegate bool KeyFunc(out K key);

        /// <summary>
        /// Replaced rather than cleared on each Load, so references to the old list or old records
        /// still work; m_Valid marks those records as stale.
        /// </summary>
        public static SortedList<K, T> m_datas = new SortedList<K, T>();
        /// <summary>
        /// The row being read. It is set only during Load and is null otherwise, so the getters
        /// return empty or default values outside Load.
        /// </summary>
        public static Hashtable m_Table;
        // Key of the row being built, handed to id before the subclass constructor body runs.
        private static K g_NewID;
        public K id;
        public bool m_Valid;

        public _GAMEDATA_()
        {
            this.id = g_NewID;
            this.m_Valid = true;
        }

        public static T GetData(K key)
        {
            T data;
            if (m_datas.TryGetValue(key, out data))
            {
                return data;
            }
            return null;
        }

        public static T GetByIndex(int index)
        {
            if (index < 0 || index >= m_datas.Count)
            {
                return null;
            }
            // Index order is key order, because SortedList keeps its values sorted by key.
            return m_datas.Values[index];
        }

        public static List<T> RangeData(K lo, K hi) =>
            BinarySearchList.RangeValue<K, T>(m_datas, lo, hi);

        public static void Load(List<Hashtable> Data_list)
        {
            Load(Data_list, DefaultKey);
        }

        /// <summary>
        /// A null list keeps what is loaded; otherwise old records are marked invalid and every
        /// row the key function accepts becomes a record.
        /// </summary>
        public static void Load(List<Hashtable> Data_list, KeyFunc keyFunc)
        {
            if (Data_list == null)
            {
                return;
            }
            foreach (T old in m_datas.Values)
            {
                old.m_Valid = false;
            }
            m_datas = new SortedList<K, T>();
            foreach (Hashtable row in Data_list)
            {
                m_Table = row;
                K key;
                if (!keyFunc(out key))
                {
                    continue;
                }
                g_NewID = key;
                // SortedList.Add throws on a key already added. Two rows with the same key
                // therefore stop Load partway, with m_datas holding only the rows before the
                // duplicate.
                m_datas.Add(key, new T());
            }
            // Cleared so getter calls after Load read defaults rather than the last row.
            m_Table = null;
        }

        private static bool DefaultKey(out K key)
        {
            // A missing or non-numeric id reads as 0. The uint is then converted to K, so K must
            // be a type that Convert.ChangeType can reach from uint.
            key = (K) Convert.ChangeType(GetUInt("id"), typeof(K));
            return true;
        }

        private static string GetValue(string col)
        {
            return (m_Table != null) ? (m_Table[col] as string) : null;
        }

        public static string GetString(string col) =>
            GetValue(col) ?? string.Empty;

        public static uint GetUInt(string col)
        {
            uint value;
            // A failed parse leaves 0, so missing, empty or negative text reads as 0.
            uint.TryParse(GetValue(col), out value);
            return value;
        }

        public static int GetInt(string col) =>
            GetInt(col, 0);

        public static int GetInt(string col, int nDefault)
        {
            int value;
            // Unlike the other getters, a failed parse here returns nDefault.
            return int.TryParse(GetValue(col), out value) ? value : nDefault;
        }

        public static byte GetByte(string col)
        {
            byte value;
            byte.TryParse(GetValue(col), out value);
            return value;
        }

        public static float GetFloat(string col)
        {
            float value;
            // Invariant culture makes a dot the decimal mark whatever the device locale; a failed
            // parse gives 0.
            float.TryParse(GetValue(col), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
            return value;
        }

        private static string[] Split(string col) =>
            GetString(col).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        public static uint[] GetUIntArray(string col) =>
            Array.ConvertAll(Split(col), s => uint.Parse(s.Trim()));

        public static int[] GetIntArray(string col) =>
            Array.ConvertAll(Split(col), s => int.Parse(s.Trim()));

        public static int[] GetintToArray(string name, int n)
        {
            int[] values = new int[n];
            for (int i = 0; i < n; i++)
            {
                // Reads the columns name0 to name(n-1). For example, "skill" with n 3 reads
                // skill0, skill1 and skill2, each 0 when missing.
                values[i] = GetInt(name + i.ToString());
            }
            return values;
        }

        public static int[,] GetIntToArray2(string format, int a, int b)
        {
            int[,] values = new int[a, b];
            for (int i = 0; i < a; i++)
            {
                for (int j = 0; j < b; j++)
                {
                    // The format receives i then j. For example, "a{0}_{1}" with a 2 and b 2 reads
                    // a0_0, a0_1, a1_0 and a1_1.
                    values[i, j] = GetInt(string.Format(format, i, j));
                }
            }
            return values;
        }
    }

    /// <summary>
    /// Shorthand for tables keyed by uint.
    /// </summary>
    public class _GAMEDATA_<T> : _GAMEDATA_<uint, T> where T : _GAMEDATA_<uint, T>, new()
    {
    }
}
