/*
 * Disposable proxy that invokes a named hub method with arguments, either untyped or awaiting a
 * result of type T.
 */
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model.Service
{
    public interface ISignalRHubProxy : IDisposable
    {
        Task Invoke(string method, params object[] args);

        Task<T> Invoke<T>(string method, params object[] args);
    }
}
