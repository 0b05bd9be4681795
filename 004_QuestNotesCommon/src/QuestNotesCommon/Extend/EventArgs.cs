using System;

namespace QuestNotesCommon.Extend
{
    /// <summary>
    /// 値付きのEventArgs
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EventArgs<T> : EventArgs
    {
        /// <summary>
        /// Set only in the constructor, so the value cannot change after the event is raised.
        /// </summary>
        private T _value;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="value"></param>
        public EventArgs(T value)
        {
            _value = value;
        }
        /// <summary>
        /// 値
        /// </summary>
        public T Value { get { return _value; } }
    }

    /// <summary>
    /// Carries a second value; Value comes from the base, so handlers taking EventArgs&lt;T&gt;
    /// also accept this type.
    /// </summary>
    public class EventArgs<T, T2> : EventArgs<T>
    {
        private T2 _value2;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="value"></param>
        /// <param name="value2"></param>
        public EventArgs(T value, T2 value2) : base(value)
        {
            _value2 = value2;
        }
        /// <summary>
        /// 値2
        /// </summary>
        public T2 Value2 { get { return _value2; } }
    }
}
