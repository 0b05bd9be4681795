/*
 * Base for id-keyed entity caches. Get and Add read and write an in-memory dictionary under one
 * lock. Load keeps one pending task per id under a second lock, so concurrent requests for the
 * same id share a single load. Subclasses decide in GetOrLoadAsync how to look up a value and in
 * Set how to prepare it before calling Add, and LoadOrRequest lets them try the local database
 * before the server.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuestNotesCommon.DataContainer
{
    public abstract class DataContainerBase<T> : IDataContainer<T> where T : class, IEntity
    {
        protected object DicitonaryLocker { get; private set; }
        protected Dictionary<string, T> DataDictionary { get; private set; }

        /// <summary>
        /// Holds tasks still in flight, keyed by id; each entry is removed when its task completes.
        /// </summary>
        protected Dictionary<string, Task<T>> LoadTaskDictionary { get; private set; }

        protected object LoadTaskDictionaryLocker { get; private set; }

        public DataContainerBase()
        {
            this.DicitonaryLocker = new object();
            this.LoadTaskDictionaryLocker = new object();
            this.DataDictionary = new Dictionary<string, T>();
            this.LoadTaskDictionary = new Dictionary<string, Task<T>>();
        }

        public virtual T Get(string id)
        {
            // Null or empty ids return null without touching the dictionary.
            if (String.IsNullOrEmpty(id))
                return null;

            lock (DicitonaryLocker)
            {
                if (DataDictionary.ContainsKey(id))
                    return DataDictionary[id];
                else
                    return null;
            }
        }


        public abstract Task<T> GetOrLoadAsync(string id);

        /// <summary>
        /// データベースから情報を取得。
        /// データベースに見つからないなら、指定のオブジェクトからロードする。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="loadFunc"></param>
        protected Task<T> LoadOrRequest(string id, Func<Task<T>> loadFunc)
        {
            // A separate completion source gives callers one task, whether the value came from the
            // local database or from loadFunc.
            var taskSource = new TaskCompletionSource<T>();

            //ローカルデータベースに情報があるならそれを利用する。
            UserDataManager.LocalDatabaseManager.Get<T>(id)
                .ContinueWith(p =>
                {
                    // A non-null local result finishes the task without calling loadFunc; a null
                    // one falls through to the request.
                    if (p.Result != null)
                    {
                        taskSource.SetResult(p.Result);
                        return;
                    }
                    else
                    {
                        loadFunc()
                            .PassThrough(taskSource);
                    }
                });

            return taskSource.Task;
        }

        protected Task<T> Load(string id, Func<Task<T>> loadFunc)
        {
            if (String.IsNullOrEmpty(id))
            {
                return ((T)null).AsTask();
            }

            lock (LoadTaskDictionaryLocker)
            {
                // A second call for an id that is still loading gets the same task, and loadFunc
                // is not called again.
                if (LoadTaskDictionary.ContainsKey(id))
                {
                    //二重ロード防止
                    return LoadTaskDictionary[id];
                }
                else
                {
                    var loadTask = loadFunc();
                    LoadTaskDictionary.Add(id, loadTask);

                    // Once the load ends the entry is removed, so a later call for that id starts
                    // a new load instead of reusing the finished task.
                    loadTask.ContinueWithHandled(p =>
                    {
                        lock (LoadTaskDictionaryLocker)
                        {
                            if (LoadTaskDictionary.ContainsKey(id))
                            {
                                LoadTaskDictionary.Remove(id);
                            }
                        }
                    });
                    return loadTask;
                }
            }
        }

        protected void Add(T value)
        {
            lock (DicitonaryLocker)
            {
                // An existing entry is replaced, so the last value set for an id wins.
                if (DataDictionary.ContainsKey(value.Id))
                    DataDictionary.Remove(value.Id);

                DataDictionary.Add(value.Id, value);
            }
        }

        public void Delete(string id)
        {
            lock (DicitonaryLocker)
            {
                if (DataDictionary.ContainsKey(id))
                    DataDictionary.Remove(id);
            }
        }

        public abstract Task<T> Set(T value);

        /// <summary>
        /// Empties both dictionaries. Pending loads keep running but are no longer shared with new
        /// callers.
        /// </summary>
        public void Clear()
        {
            this.DataDictionary.Clear();
            this.LoadTaskDictionary.Clear();
        }
    }
}
