/*
 * Starts an action or function through Task.Factory.StartNew and returns the started task, typed
 * by the function's result.
 */
using System;
using System.Threading.Tasks;

namespace PhoneGapSharpCore.Utility
{
    public static class TaskUtility
    {
        public static Task Run(Action action)
        {
            return Task.Factory.StartNew(action);
        }

        public static Task<T> Run<T>(Func<T> action)
        {
            return Task.Factory.StartNew(action);
        }
    }
}
