/*
 * Exception that wraps a failure from asynchronous work, keeping the inner exception along with a
 * copy of its stack trace text.
 */
using System;

namespace QuestNotesCommon.Async
{
    /// <summary>
    /// 非同期処理の中で発生し、ディスパッチャーに投げ直された例外です。
    /// 元の例外のスタックトレースを保持します。
    /// </summary>
    public class InvalidAsyncOperationException : Exception
    {
        /// <summary>
        /// 元の例外のスタックトレースを取得します。
        /// </summary>
        public string BaseStackTrace { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="innerException">非同期処理の中で発生した例外</param>
        /// <param name="message">発生箇所の説明</param>
        public InvalidAsyncOperationException(Exception innerException, string message)
            : base(message, innerException)
        {
            // A null inner exception gives a null BaseStackTrace.
            this.BaseStackTrace = innerException == null ? null : innerException.StackTrace;
        }
    }
}
