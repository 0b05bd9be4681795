/*
 * Calls script functions in the web view, either fire-and-forget or as a Task that waits for a
 * reply. Invoke<T> registers a ScriptTask, sends a script that reports its result together with
 * the task id, and returns the pending task. SetTaskResult is later called with the JSON reply; it
 * finds and removes the matching task and completes it. Every access to _tasks holds _taskLocker
 * because calls and replies may arrive on different threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PhoneGapSharpCore.Utility;

namespace PhoneGapSharpCore
{
    public class ScriptInvoker
    {
        readonly System.Object _taskLocker;

        List<ScriptTask> _tasks;

        public ScriptInvoker()
        {
            _tasks = new List<ScriptTask>();
            _taskLocker = new object();
        }

        public void Invoke(string methodName, params object[] args)
        {
            var script = ScriptUtility.GetInvokeScript(methodName, args);
            BindManager.Instance.WebView.Invoke(script);
        }

        public Task<T> Invoke<T>(string methodName, params object[] args)
        {
            var task = new ScriptTask<T>();
            lock (_taskLocker)
            {
                // The task is registered before the script is sent, so even a fast reply can find
                // it.
                _tasks.Add(task);
            }

            var script = ScriptUtility.GetInvokeScriptTask(methodName, task.Id, args);
            BindManager.Instance.WebView.Invoke(script);

            return task.TaskSource.Task;
        }

        public void SetTaskResult(string value)
        {
            var obj = JObject.Parse(value);
            // The reply must hold a taskId. A missing value completes the task with null, and an
            // unknown id is ignored.
            var taskId = obj["taskId"].ToString();

            string result = null;
            if (obj["value"] != null)
            {
                result = obj["value"].ToString().Trim();
            }
            ScriptTask task;
            lock (_taskLocker)
            {
                task = _tasks.Where(p => p.Id == taskId).FirstOrDefault();
                if (task != null)
                {
                    _tasks.Remove(task);
                }
            }

            if (task != null)
            {
                // The task is completed outside the lock, so continuations that run synchronously
                // do not hold it.
                task.SetResult(result);
            }
        }

    }
}
