/*
 * Exposes the shared UserDataManager's main view, async context, config and character to the HTML
 * client, casting the main view to this client's LayoutRootView. Each member reads the shared
 * manager on every call and keeps no state of its own.
 */
using QuestNotesClientHtml.View.Main;
using QuestNotesCommon.Async;
using QuestNotesCommon.Model.Client;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.Manager
{
    /// <summary>
    /// HTMLクライアントからユーザーデータを参照するクラスです。
    /// データは共通の UserDataManager が保持し、ここではHTMLクライアントの型で取り出します。
    /// </summary>
    public static class UserDataManager
    {
        /// <summary>
        /// メイン画面(LayoutRootView がコンストラクタで共通の UserDataManager.MainView に登録したもの)を取得します。
        /// </summary>
        /// <returns>メイン画面、まだ表示していない場合はnull</returns>
        public static LayoutRootView GetLayoutRootView()
        {
            // The as cast returns null both before a main view exists and when the registered view
            // is not a LayoutRootView.
            return QuestNotesCommon.Manager.UserDataManager.MainView as LayoutRootView;
        }

        /// <summary>
        /// 非同期コンテキスト
        /// </summary>
        public static IAsyncContext AsyncContext
        {
            get { return QuestNotesCommon.Manager.UserDataManager.AsyncContext; }
        }

        /// <summary>
        /// コンフィグ
        /// </summary>
        public static ConfigDataBase ConfigData
        {
            get { return QuestNotesCommon.Manager.UserDataManager.ConfigData; }
        }

        /// <summary>
        /// 操作キャラクター
        /// </summary>
        public static Character Character
        {
            get { return QuestNotesCommon.Manager.UserDataManager.Character; }
        }
    }
}
