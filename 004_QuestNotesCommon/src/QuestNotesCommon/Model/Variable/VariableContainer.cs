/*
 * Reads and writes variable entities by their short id, giving each new entity the container id as
 * a prefix. Array variables are stored in Value as a serialized string list. GetCollection parses
 * that string once and caches the live list, which callers and SetAt then change in place. While a
 * list is cached it takes priority over Value for every read, and OnChange or
 * SerializeCollectionData serializes it back. The lock guards only the cache dictionary, not the
 * lists themselves or VariableSource. Replacing VariableSource, Delete and Clear all drop cached
 * lists so that stale lists cannot hide new values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QuestNotesCommon.Message;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Variable
{
    /// <summary>
    /// 変数エンティティのリスト（VariableSource）を変数IDで読み書きするコンテナ
    /// 配列変数は読み出したリストをキャッシュし、変更通知(OnChange)・SerializeCollectionData で値に書き戻す
    /// </summary>
    /// <typeparam name="T">変数エンティティ</typeparam>
    public class VariableContainer<T> : IVariableContainer where T : class, IVariable, new()
    {
        /// <summary>
        /// Maps a short variable id to the list that GetCollection handed out. Its contents can be
        /// newer than the entity's Value until they are written back.
        /// </summary>
        private readonly Dictionary<string, IList<string>> _collectionCache = new Dictionary<string, IList<string>>();

        /// <summary>
        /// Never null: the setter replaces null with an empty collection.
        /// </summary>
        private ObservableCollection<T> _variableSource;

        public VariableContainer()
        {
            _variableSource = new ObservableCollection<T>();
        }

        /// <summary>
        /// 変数の種類
        /// </summary>
        public VariableType VariableType { get; set; }

        /// <summary>
        /// コンテナのID（変数エンティティのIDの接頭辞になる。パーティーID、ボードIDなど）
        /// </summary>
        public virtual string Id { get; set; }

        /// <summary>
        /// 変数エンティティのリスト
        /// </summary>
        public ObservableCollection<T> VariableSource
        {
            get { return _variableSource; }
            set
            {
                // Cached lists belong to the old entities, so they are discarded; otherwise they
                // would keep hiding the new source's values.
                _variableSource = value ?? new ObservableCollection<T>();
                lock (_collectionCache)
                {
                    _collectionCache.Clear();
                }
            }
        }

        /// <summary>
        /// 変数エンティティを取得する（なければnull）
        /// </summary>
        protected T Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // Matching uses PrivateId, the part after the last "@", so "gold" finds "party1@gold".
            // Null entries are skipped, and if there are duplicates the first one wins.
            return VariableSource.Where(p => p != null && p.PrivateId == id).FirstOrDefault();
        }

        /// <summary>
        /// 変数エンティティを取得し、なければ作成して追加する
        /// </summary>
        protected T FindOrCreate(string id)
        {
            var variable = Find(id);
            if (variable == null)
            {
                variable = new T();
                // With container Id "party1" and id "gold" the entity Id becomes "party1@gold"; an
                // empty container Id leaves it as "gold".
                variable.Id = string.IsNullOrEmpty(Id) ? id : Id + "@" + id;
                VariableSource.Add(variable);
            }
            return variable;
        }

        private IList<string> GetCachedCollection(string id)
        {
            lock (_collectionCache)
            {
                IList<string> collection;
                return _collectionCache.TryGetValue(id, out collection) ? collection : null;
            }
        }

        private static List<string> DeserializeCollection(string value)
        {
            // Null here means "not an array", which is different from an empty list.
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            return SerializeUtility.DeserializeList<string>(value);
        }

        public bool HasVariable(string id)
        {
            // A list that is cached but has not yet been written back still counts as an existing
            // variable.
            return Find(id) != null || GetCachedCollection(id) != null;
        }

        public bool HasCollection(string id)
        {
            if (GetCachedCollection(id) != null)
            {
                return true;
            }
            var variable = Find(id);
            if (variable == null)
            {
                return false;
            }
            // A declaration decides by itself; only undeclared variables are judged by whether
            // DeserializeList returns a list.
            if (variable.Declare != null)
            {
                return variable.Declare.IsCollection;
            }
            return DeserializeCollection(variable.Value) != null;
        }

        public string Get(string id)
        {
            var collection = GetCachedCollection(id);
            if (collection != null)
            {
                // The cached list is serialized again on every read, so any pending in-place edits
                // are visible.
                return SerializeUtility.SerializeList(collection);
            }
            var variable = Find(id);
            return variable == null ? null : variable.Value;
        }

        public IList<string> GetCollection(string id)
        {
            var collection = GetCachedCollection(id);
            if (collection != null)
            {
                return collection;
            }
            var variable = Find(id);
            // A missing variable or an empty value gives an empty list, and that list is cached
            // anyway, so HasVariable returns true afterwards even though no entity exists yet.
            collection = (variable == null ? null : DeserializeCollection(variable.Value)) ?? new List<string>();
            lock (_collectionCache)
            {
                _collectionCache[id] = collection;
            }
            return collection;
        }

        public void Set(string id, object newValue, bool isDisableCollectionCache = false)
        {
            var value = newValue == null ? null : newValue.ToString();
            // Set always creates the entity if needed, even when the new value is null.
            var variable = FindOrCreate(id);
            variable.Value = value;

            // The value is already stored; the steps below only keep an existing cached list
            // consistent with it.
            var collection = GetCachedCollection(id);
            if (collection == null)
            {
                return;
            }
            if (isDisableCollectionCache)
            {
                // キャッシュを破棄して、次の読み出しで値から作り直す
                lock (_collectionCache)
                {
                    _collectionCache.Remove(id);
                }
                return;
            }
            // 読み出し済みのリストを新しい値で更新する
            collection.Clear();
            // The same list instance is refilled, so references callers already hold see the new
            // items; a value that does not parse as a list leaves it empty.
            foreach (var item in DeserializeCollection(value) ?? new List<string>())
            {
                collection.Add(item);
            }
        }

        public void SetCollection(string id, IList<string> newValue)
        {
            // The caller's list instance itself becomes the cache, so its later edits are what
            // gets written back.
            var collection = newValue ?? new List<string>();
            lock (_collectionCache)
            {
                _collectionCache[id] = collection;
            }
            OnChange(id);
        }

        public void SetAt(string id, int index, object newValue)
        {
            // Negative indexes are ignored without error.
            if (index < 0)
            {
                return;
            }
            var collection = GetCollection(id);
            // Gaps are padded with empty strings: ["a"] with SetAt(id, 3, "x") becomes ["a", "",
            // "", "x"].
            while (collection.Count <= index)
            {
                collection.Add("");
            }
            collection[index] = newValue == null ? "" : newValue.ToString();
            OnChange(id);
        }

        public void OnChange(string id)
        {
            var collection = GetCachedCollection(id);
            // A cached list needs an entity to be written into, so one is created; without a cache
            // only an existing entity is notified.
            var variable = collection == null ? Find(id) : FindOrCreate(id);
            if (variable == null)
            {
                return;
            }
            if (collection != null)
            {
                var serialized = SerializeUtility.SerializeList(collection);
                if (variable.Value != serialized)
                {
                    // 値の変更で通知される
                    variable.Value = serialized;
                    return;
                }
            }
            // Reached when nothing was cached or the serialized list equals Value; listeners are
            // told explicitly because no setter ran.
            variable.OnValueChanged();
        }

        public void Delete(string id)
        {
            lock (_collectionCache)
            {
                _collectionCache.Remove(id);
            }
            // ToList takes a snapshot first, because removing from the ObservableCollection while
            // the Where query enumerates it would throw; every entry with the id is removed,
            // duplicates included.
            foreach (var variable in VariableSource.Where(p => p != null && p.PrivateId == id).ToList())
            {
                VariableSource.Remove(variable);
            }
        }

        /// <summary>
        /// キャッシュしている配列変数を変数の値に書き戻す
        /// </summary>
        public void SerializeCollectionData()
        {
            List<KeyValuePair<string, IList<string>>> caches;
            lock (_collectionCache)
            {
                // The snapshot is taken under the lock, but the write-back runs outside it, so
                // value-change handlers run without the lock held; the lists stay cached
                // afterwards.
                caches = _collectionCache.ToList();
            }
            foreach (var cache in caches)
            {
                FindOrCreate(cache.Key).Value = SerializeUtility.SerializeList(cache.Value);
            }
        }

        /// <summary>
        /// すべての変数を削除する
        /// </summary>
        public void Clear()
        {
            lock (_collectionCache)
            {
                _collectionCache.Clear();
            }
            VariableSource.Clear();
        }
    }
}
