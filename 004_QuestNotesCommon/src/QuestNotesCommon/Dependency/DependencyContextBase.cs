/*
 * Abstract contract that each platform implements for device-specific services. These cover
 * notification and input dialogs, loading indicators, device and version info, resource paths, web
 * and service clients, scenario loaders, file picking and opening pages. It holds no state or
 * logic, so every behavior comes from the subclass.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.Service.ScenarioLoader;
using QuestNotesCommon.View;

namespace QuestNotesCommon.Dependency
{
    using Character = QuestNotesCommon.Model.Entity.Character;

    /// <summary>
    /// 端末ごとのコンテキストの基底クラスです。
    /// </summary>
    public abstract class DependencyContextBase : IDependencyContext
    {
        /// <summary>
        /// The modal and non-modal notify methods share one signature. The nullable bool result
        /// carries the button choice as each implementation defines it.
        /// </summary>
        public abstract Task<bool?> ShowModalNotifyTaskAsync(string message, NotifyWindowButton button = NotifyWindowButton.OK, NotifyWindowType type = NotifyWindowType.Info, Character character = null);

        public abstract Task<bool?> ShowNotifyTaskAsync(string message, NotifyWindowButton button = NotifyWindowButton.OK, NotifyWindowType type = NotifyWindowType.Info, Character character = null);

        public abstract Task ShowDetailViewTaskAsync(IDetailData data, TimeSpan? closeTime = null);

        public abstract Task<string> ShowInputViewTaskAsync(string text);

        public abstract Task<string> ShowPasswordInputViewTaskAsync();

        /// <summary>
        /// ShowLoading returns a string of the same type that CloseLoading takes as loadingId. What
        /// a null id closes is decided by each subclass.
        /// </summary>
        public abstract string ShowLoading(string text);

        public abstract void CloseLoading(string loadingId = null);

        public abstract Devices GetDeviceType();

        public abstract Version GetVersion();

        public abstract string GetResourcePath(string path);

        public abstract IWebClient CreateWebClient();

        public abstract IServiceClient CreateService();

        public abstract T CreateScenarioLoader<T>() where T : IScenarioLoader;

        public abstract Task<Stream> SelectFile(ResourceType type);

        public abstract void OpenWebPage(string url);

        /// <summary>
        /// 端末のストアのアプリ更新ページを開きます。
        /// </summary>
        public abstract void OpenVersionUpPage();
    }
}
