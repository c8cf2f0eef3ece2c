/*
 * Orders items in two ways. Sorter sorts the T components under a RectTransform by each item's own
 * CompareTo, rearranges their sibling order to match and sets their visibility. Sort orders a list
 * by a key taken from each element, keeping equal keys and putting nulls first. The comparer
 * classes support these sorts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

namespace Y3.Utils
{
    /// <summary>
    /// ソートユーティリティ
    /// </summary>
    public static class SorterUtil
    {
        public static List<T> Sorter<T, E>(RectTransform content, E enumType, bool ascending = true, System.Func<T, bool> predicate = null)
            where T : MonoBehaviour, ISorter<T, E>
        {
            var obj = content.GetComponentsInChildren<T>(true);
            var itemList = obj.ToList();
            // Descending order negates each comparison; List.Sort is not stable, so items that
            // compare equal may land in any order.
            itemList.Sort((x, y) => x.CompareTo(y, enumType) * (ascending ? 1 : -1));

            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].transform.SetSiblingIndex(i);
                // Without a predicate every sorted item is shown; with one, items it rejects are
                // hidden but keep their new place.
                if (predicate != null)
                {
                    itemList[i].gameObject.SetActive(predicate(itemList[i]));
                }
                else
                {
                    itemList[i].gameObject.SetActive(true);
                }
            }
            return itemList;
        }
        /// <summary>
        /// ソート
        /// </summary>
        public static List<T> Sort<T, G>(List<T> listing, Func<T, G> selector, bool acsending, IComparer<G> duplicateSort = null) where T : class where G : IComparable
        {
            var result = new List<T>(listing.Count);

            // Null の表示はないかも・・・
            // とりあえず考慮しておく
            int nullCount = 0;
            // DuplicateKeyComparer never returns 0, which lets SortedList.Add accept equal keys. A
            // supplied duplicateSort that returns 0 for equal keys makes Add throw on the second
            // one, and a null key from selector also throws.
            var sortedList = new SortedList<G, T>(duplicateSort ?? new DuplicateKeyComparer<G>());

            foreach (var item in listing)
            {
                if (item == null)
                {
                    nullCount++;
                    continue;
                }

                var key = selector(item);
                sortedList.Add(key, item);
            }

            foreach (var item in sortedList)
            {
                result.Add(item.Value);
            }

            if (!acsending)
            {
                result.Reverse();
            }

            // Nulls are added at the front after any reversal, so they lead in both orders: [3,
            // null, 1] gives [null, 1, 3] ascending and [null, 3, 1] descending.
            for (int i = 0; i < nullCount; i++)
            {
                result.Insert(0, null);
            }

            return result;
        }

        #region Sorter class

        public interface ISorter<T, E>
        {
            int CompareTo(T item, E enumType);
        }

        public class FunctionalComparer<T> : IComparer<T>
        {
            private Func<T, T, int> comparer;

            public FunctionalComparer(Func<T, T, int> comparer)
            {
                this.comparer = comparer;
            }

            public static IComparer<T> Create(Func<T, T, int> comparer)
            {
                return new FunctionalComparer<T>(comparer);
            }
            public int Compare(T x, T y)
            {
                return this.comparer(x, y);
            }
        }

        // IComparer<T> に渡す Comparer の実装
        public class DuplicateKeyComparer<TKey> : IComparer<TKey> where TKey : IComparable
        {
            // SortedList<TKey, TValue> から Key を比較する
            // Key が重複している場合には特別な順序として 1 を返す
            public int Compare(TKey x, TKey y)
            {
                int result = x.CompareTo(y);

                if (result == 0)
                    return 1;   // 重複の場合は特別な順序として 1 を返す
                else
                    return result;  // 重複していない場合は通常どおりの結果を返す
            }
        }

        #endregion
    }
}
