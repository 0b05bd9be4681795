/*
 * Debounces a signal. Each Start schedules a delay of the configured interval, and only the delay
 * started last raises Ticked, which runs through TaskContext.RunOnContext. A generation counter
 * guarded by a lock lets older delays see that they were superseded and return without ticking.
 */
using System;
using System.Threading.Tasks;
using PhoneGapSharpCore;

namespace QuestNotesClientHtml
{
    /// <summary>
    /// 最後に開始してから指定時間たった時に一度だけ Ticked を発生させるタイマーです。
    /// 時間内にもう一度開始すると、そこから数え直します。
    /// </summary>
    public class ThrottleTimer
    {
        private readonly TimeSpan _interval;

        private readonly object _locker = new object();

        /// <summary>
        /// 開始ごとに増える番号(古い待ちを無効にする)
        /// </summary>
        private int _generation;

        public ThrottleTimer(TimeSpan interval)
        {
            _interval = interval;
        }

        /// <summary>
        /// 指定時間たった時に発生します。
        /// </summary>
        public event EventHandler<EventArgs> Ticked;

        /// <summary>
        /// タイマーを開始します。動いている場合は数え直します。
        /// </summary>
        public void Start()
        {
            int generation;
            lock (_locker)
            {
                // Incrementing the counter invalidates every pending delay. For example, with a 1s
                // interval, Start at 0s and again at 0.5s produces a single tick at 1.5s.
                generation = ++_generation;
            }
            Task.Delay(_interval).ContinueWith(p =>
            {
                lock (_locker)
                {
                    if (generation != _generation)
                    {
                        return;
                    }
                }
                TaskContext.RunOnContext(OnTicked);
            });
        }

        private void OnTicked()
        {
            if (Ticked != null)
            {
                Ticked(this, new EventArgs());
            }
        }
    }
}
