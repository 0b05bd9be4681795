/*
 * Represents one pending script call. Each task takes a serial id from a generator shared by all
 * tasks. The generic subclass converts the reply string to T through ScriptCaller.ConvertValue and
 * completes its TaskCompletionSource. If conversion fails, the task is faulted instead of the
 * exception reaching the caller of SetResult.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;

namespace PhoneGapSharpCore
{
    public abstract class ScriptTask
    {
        static IdGenerator _idGenerator = new IdGenerator();
        public string Id { get; set; }

        protected ScriptTask()
        {
            this.Id = _idGenerator.CreateSerialId();
        }

        public abstract void SetResult(string result);
    }

    public class ScriptTask<T> : ScriptTask
    {
        public ScriptTask()
        {
            this.TaskSource = new TaskCompletionSource<T>();
        }

        public TaskCompletionSource<T> TaskSource { get; set; }

        public override void SetResult(string result)
        {
            try
            {
                TaskSource.SetResult((T)ScriptCaller.ConvertValue(result, typeof(T)));
            }
            catch (Exception ex)
            {
                TaskSource.SetException(ex);
            }
        }
    }
}
