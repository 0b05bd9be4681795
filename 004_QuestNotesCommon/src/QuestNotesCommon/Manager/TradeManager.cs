/*
 * Keeps a list of active trade view models behind one lock, so callers on different threads can
 * add, find by target id, remove, ask whether any exist, and cancel them all against a consistent
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Extend;
using QuestNotesCommon.ViewModel;

namespace QuestNotesCommon.Manager
{
    public class TradeManager
    {
        private List<TradeViewModel> _trades;
        private object _locker;

        public TradeManager()
        {
            _locker = new object();
            _trades = new List<TradeViewModel>();
        }

        public void Clear()
        {
            lock (_locker)
            {
                // Loops over a ToList snapshot, so the loop still works if the list changes while
                // items are cancelled. Clear only calls Cancel and does not remove anything from
                // the list itself.
                foreach (var item in _trades.ToList())
                {
                    item.Cancel();
                }
            }
        }

        /// <summary>
        /// 取引はあるかを取得
        /// </summary>
        /// <returns></returns>
        public bool IsTrading()
        {
            lock (_locker)
            {
                return _trades.Any();
            }
        }

        public void Remove(TradeViewModel trade)
        {
            lock (_locker)
            {
                // A trade that is not in the list is ignored.
                if (_trades.Contains(trade))
                {
                    _trades.Remove(trade);
                }
            }
        }

        public void Add(TradeViewModel trade)
        {
            lock (_locker)
            {
                _trades.Add(trade);
            }
        }

        public TradeViewModel Get(string targetId)
        {
            lock (_locker)
            {
                // Returns the first trade whose TargetId matches, or null when there is none.
                return _trades.Where(p => p.TargetId == targetId).FirstOrDefault();
            }
        }
    }
}
