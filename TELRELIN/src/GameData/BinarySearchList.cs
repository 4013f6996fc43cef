/*
 * Range lookup over a SortedList: a lower-bound search finds the start, and a forward scan stops
 * once a key passes hi.
 */
namespace TELRELIN.GameData
{
    using System.Collections.Generic;

    public static class BinarySearchList
    {
        /// <summary>
        /// Values whose keys lie in [lo, hi], in key order; the first is found by binary search.
        /// </summary>
        public static List<V> RangeValue<K, V>(SortedList<K, V> list, K lo, K hi)
        {
            // The list's own comparer keeps the search in the order the keys are stored in.
            IComparer<K> comparer = list.Comparer;
            IList<K> keys = list.Keys;
            int left = 0;
            int right = keys.Count;
            // Ends with left at the first key not below lo, e.g. keys 1, 3, 5 and lo 4 give 2, or
            // at Count if there is none.
            while (left < right)
            {
                int mid = (left + right) / 2;
                if (comparer.Compare(keys[mid], lo) < 0)
                {
                    left = mid + 1;
                }
                else
                {
                    right = mid;
                }
            }
            List<V> result = new List<V>();
            // An empty list, lo above hi, or no key in the range gives an empty result.
            for (int i = left; i < keys.Count && comparer.Compare(keys[i], hi) <= 0; i++)
            {
                result.Add(list.Values[i]);
            }
            return result;
        }
    }
}
