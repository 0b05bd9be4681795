/*
 * Keeps a registry of IControl instances keyed by string id and raises Added or Removed when a
 * control is registered or unregistered. Every member except Count works under one private lock,
 * and both events are raised while that lock is still held, so handlers run before the lock is
 * released. Lookups return null rather than throwing when an id is unknown, and Get<T> also
 * returns null when the stored control is not a T.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneGapSharpCore;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.View.Control
{
    public class ControlManager
    {
        public event EventHandler<EventArgs<IControl>> Added;
        protected virtual void OnAdded(IControl control)
        {
            if (Added != null) Added(this, new EventArgs<IControl>(control));
        }

        public event EventHandler<EventArgs<IControl>> Removed;
        protected virtual void OnRemoved(IControl control)
        {
            if (Removed != null) Removed(this, new EventArgs<IControl>(control));
        }

        /// <summary>
        /// Remove and Get call Contains while already holding this lock; C# lock is reentrant for
        /// the same thread, so this does not deadlock.
        /// </summary>
        private readonly object _controlLocker = new object();
        private readonly Dictionary<string, IControl> _controlDictionary;
        public int Count { get { return _controlDictionary.Count; } }

        public ControlManager()
        {
            _controlDictionary = new Dictionary<string, IControl>();
        }

        public IEnumerable<IControl> GetControls()
        {
            lock (_controlLocker)
            {
                // Copies the values into a new list, so callers can enumerate it after the lock is
                // released even if controls are added later.
                return _controlDictionary.Select(p => p.Value).ToList();
            }
        }

        public void Add(string id, IControl control)
        {
            lock (_controlLocker)
            {
                // Dictionary.Add throws on a duplicate or null id, in which case OnAdded is never
                // reached.
                _controlDictionary.Add(id, control);

                OnAdded(control);
            }
        }

        public T Get<T>(string id) where T : class, IControl
        {
            var control = Get(id);

            return control as T;
        }

        public IControl Get(string id)
        {
            lock (_controlLocker)
            {
                return Contains(id) ? _controlDictionary[id] : null;
            }
        }

        public bool Contains(string id)
        {
            lock (_controlLocker)
            {
                return _controlDictionary.ContainsKey(id);
            }
        }

        public void Clear()
        {
            lock (_controlLocker)
            {
                // Empties the registry without raising Removed for the dropped controls.
                _controlDictionary.Clear();
            }
        }

        public void Remove(string id)
        {
            lock (_controlLocker)
            {
                // An unknown id is ignored, so Removed fires only for a control that was actually
                // present.
                if (!Contains(id)) return;

                var control = _controlDictionary[id];
                _controlDictionary.Remove(id);

                OnRemoved(control);
            }
        }
    }
}
