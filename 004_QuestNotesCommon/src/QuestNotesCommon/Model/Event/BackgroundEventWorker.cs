/*
 * Keeps a lock-guarded set of EventInvoker objects that other code can add to, remove from, read
 * as a snapshot, or stop all at once. Every member takes the lock on the set itself, so calls from
 * different threads are serialized. Clear asks each invoker to Break before it empties the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuestNotesCommon.Model.Event
{
    public class BackgroundEventWorker
    {
        /// <summary>
        /// Used both as the storage and as the lock object; it is assigned once in the constructor,
        /// so every lock targets the same instance.
        /// </summary>
        private HashSet<EventInvoker> _eventInvokers;

        public BackgroundEventWorker()
        {
            _eventInvokers = new HashSet<EventInvoker>();
        }

        /// <summary>
        /// EventInvoker を集合に追加します。 
        /// </summary>
        /// <param name="invoker">集合に追加するオブジェクト。</param>
        public void Add(EventInvoker invoker)
        {
            // A duplicate invoker is ignored by HashSet.Add, so the set never holds the same
            // instance twice.
            lock (_eventInvokers)
            {
                _eventInvokers.Add(invoker);
            }
        }

        public IEnumerable<EventInvoker> GetAll()
        {
            lock (_eventInvokers)
            {
                // Returns a copied list taken under the lock, so callers can enumerate it while
                // other threads keep changing the set.
                return _eventInvokers.ToList();
            }
        }

        /// <summary>
        /// 指定した要素を集合から削除します。
        /// </summary>
        /// <param name="invoker">削除する要素。</param>
        public void Remove(EventInvoker invoker)
        {
            lock (_eventInvokers)
            {
                if (!_eventInvokers.Contains(invoker))
                {
                    return;
                }
                _eventInvokers.Remove(invoker);
            }
        }

        /// <summary>
        /// 集合からすべての要素を削除します。
        /// </summary>
        public void Clear()
        {
            lock (_eventInvokers)
            {
                // Iterates a copy because the lock is reentrant: if a Break call changes the set
                // on the same thread, the copy keeps the loop valid.
                foreach (var item in _eventInvokers.ToArray())
                {
                    item.Break();
                }

                // The set is emptied only after every Break call has returned, all still inside
                // one lock.
                _eventInvokers.Clear();
            }
        }
    }
}
