/*
 * Collection helpers used across the client: lazy LINQ filters and lookups, positional inserts
 * into an IList that fall back to appending when the reference item is missing, depth-first
 * flattening of a tree given a child selector, and creation of a numbered name that no item
 * already uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuestNotesCommon.Extend
{
    /// <summary>
    /// IEnumerable拡張クラス
    /// </summary>
    public static class IEnumerableExtend
    {
        /// <summary>
        /// Nullを除く
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <returns></returns>
        public static IEnumerable<T> WithoutNull<T>(this IEnumerable<T> items) where T : class
        {
            // Lazy filter: nothing is evaluated until the result is enumerated.
            return items.Where(p => p != null);
        }
        /// <summary>
        /// ObservableCollection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumrable"></param>
        /// <returns></returns>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumrable)
        {
            // The constructor copies the items, so later changes to the source sequence do not
            // show up in the returned collection.
            return new ObservableCollection<T>(enumrable);
        }
        /// <summary>
        /// 指定した要素の次の位置に挿入する（指定した要素が無い場合は末尾に追加）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="target">基準の要素</param>
        /// <param name="item">挿入する要素</param>
        public static void InsertNext<T>(this IList<T> items, T target, T item)
        {
            // IndexOf finds the first match, so with duplicates the item goes after the first one;
            // e.g. [a, b, c] with target b gives index 1 and inserts at 2, giving [a, b, x, c].
            var index = items.IndexOf(target);
            // A missing target (index -1) appends at the end instead of failing.
            if (index < 0)
            {
                items.Add(item);
            }
            else
            {
                items.Insert(index + 1, item);
            }
        }
        /// <summary>
        /// 指定した要素の前の位置に挿入する（指定した要素が無い場合は末尾に追加）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="target">基準の要素</param>
        /// <param name="item">挿入する要素</param>
        public static void InsertBefore<T>(this IList<T> items, T target, T item)
        {
            var index = items.IndexOf(target);
            if (index < 0)
            {
                items.Add(item);
            }
            else
            {
                // Inserting at the target's own index shifts the target right: [a, b, c] with
                // target b becomes [a, x, b, c].
                items.Insert(index, item);
            }
        }
        /// <summary>
        /// IDで検索
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static T Find<T>(this IEnumerable<T> items, string id) where T : Interface.IEntity
        {
            // Returns the first item whose Id equals id, or default(T) (null for reference types)
            // when none matches.
            return items.Where(p => p.Id == id).FirstOrDefault();
        }
        /// <summary>
        /// 再帰的なA.Childから該当のものを集める
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="getChild"></param>
        /// <returns></returns>
        public static IEnumerable<T> Flaten<T>(this IEnumerable<T> items, Func<T, IEnumerable<T>> getChild)
        {
            // Depth-first pre-order: each item is yielded before its descendants, so A with
            // children B and C, where B has child D, yields A, B, D, C. The iterator is lazy, and
            // getChild must return a sequence for every item, with an empty one for leaves.
            foreach (var item in items)
            {
                yield return item;
                foreach (var flatenItem in getChild(item).Flaten(getChild))
                {
                    yield return flatenItem;
                }
            }
        }
        /// <summary>
        /// 被らない連番の名前を取得
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="func">比較する項目</param>
        /// <param name="formaString">フォーマット文字列</param>
        /// <param name="startCount">初期の番号</param>
        /// <returns></returns>
        public static string GetSequenceName<T>(this IEnumerable<T> items, Func<T, string> func,
            string formaString = "{0}", int startCount = 1)
        {
            // Digits written directly before {0} are stripped so the number is not doubled:
            // "Room1{0}" finds {0} at 5, removes '1', then stops at 'm', leaving "Room{0}". The
            // index > 0 test stops at the start of the string, and a format without {0} (index -1)
            // is used unchanged.
            int count = startCount;
            var baseString = formaString;
            var index = baseString.IndexOf("{0}");
            var containsNumber = true;
            while (index > 0 && containsNumber )
            {
                var before = baseString[index - 1].ToString();
                int y = 0;
                containsNumber = int.TryParse(before, out y);
                if (containsNumber)
                {
                    baseString = baseString.Remove(index - 1, 1);
                    index--;
                }
            }
            // Starts at startCount and counts up until no item's key equals the formatted name;
            // with items "Room1" and "Room2" and startCount 1, the result is "Room3".
            var first = items.Where(p => func(p) == string.Format(baseString, count)).FirstOrDefault();
            while (first != null)
            {
                count++;
                first = items.Where(p => func(p) == string.Format(baseString, count)).FirstOrDefault();
            }
            return string.Format(baseString, count);
        }
    }
}
