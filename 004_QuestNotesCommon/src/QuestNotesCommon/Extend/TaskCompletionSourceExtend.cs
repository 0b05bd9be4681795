/*
 * A TaskCompletionSource whose completion method does not throw to the caller: server data becomes
 * the task's result, and an exception raised while setting it faults the task instead.
 */
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.Extend
{
    /// <summary>
    /// タスク完了通知クラス
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TaskCompletionSourceExtend<T> : TaskCompletionSource<T>
    {
        /// <summary>
        /// サーバーから受信したデータをセット
        /// </summary>
        /// <param name="data"></param>
        public void SetServiceData(T data)
        {
            SetResultTry(data);
        }
        /// <summary>
        /// 結果のセットを試み、失敗した場合は例外をセット
        /// </summary>
        /// <param name="data"></param>
        public void SetResultTry(T data)
        {
            try
            {
                // TrySetResult returns false rather than throwing when the task has already
                // completed, so a late or duplicate reply is ignored.
                TrySetResult(data);
            }
            catch (Exception ex)
            {
                TrySetException(ex);
            }
        }
    }
}
