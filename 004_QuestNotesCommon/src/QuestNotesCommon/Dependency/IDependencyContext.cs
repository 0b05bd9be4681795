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
    /// 端末ごとに異なる機能(画面表示、通信、リソース)を提供するコンテキストのインターフェースです。
    /// 起動時に DependencyUtility.Current に設定されます。
    /// </summary>
    public interface IDependencyContext
    {
        /// <summary>
        /// 閉じるまで待つ通知ダイアログを表示します。
        /// </summary>
        /// <param name="message">表示メッセージ</param>
        /// <param name="button">表示ボタンの種類</param>
        /// <param name="type">アイコンの種類</param>
        /// <param name="character">画像を表示するキャラクター</param>
        /// <returns>OK/はいならtrue、キャンセル/いいえならfalse、閉じた場合はnull</returns>
        Task<bool?> ShowModalNotifyTaskAsync(string message, NotifyWindowButton button = NotifyWindowButton.OK, NotifyWindowType type = NotifyWindowType.Info, Character character = null);

        /// <summary>
        /// 通知ウィンドウを表示します。
        /// </summary>
        /// <param name="message">表示メッセージ</param>
        /// <param name="button">表示ボタンの種類</param>
        /// <param name="type">アイコンの種類</param>
        /// <param name="character">画像を表示するキャラクター</param>
        /// <returns>OK/はいならtrue、キャンセル/いいえならfalse、閉じた場合はnull</returns>
        Task<bool?> ShowNotifyTaskAsync(string message, NotifyWindowButton button = NotifyWindowButton.OK, NotifyWindowType type = NotifyWindowType.Info, Character character = null);

        /// <summary>
        /// 詳細データのビューを表示します。
        /// </summary>
        /// <param name="data">表示するデータ</param>
        /// <param name="closeTime">自動で閉じるまでの時間、nullなら自動で閉じない</param>
        Task ShowDetailViewTaskAsync(IDetailData data, TimeSpan? closeTime = null);

        /// <summary>
        /// 文字列の入力ビューを表示します。
        /// </summary>
        /// <param name="text">説明文</param>
        /// <returns>入力された文字列、キャンセル時はnull</returns>
        Task<string> ShowInputViewTaskAsync(string text);

        /// <summary>
        /// パスワードの入力ビューを表示します。
        /// </summary>
        /// <returns>入力されたパスワード、キャンセル時はnull</returns>
        Task<string> ShowPasswordInputViewTaskAsync();

        /// <summary>
        /// ローディング表示を開始します。
        /// </summary>
        /// <param name="text">表示テキスト</param>
        /// <returns>CloseLoading に渡すローディングID</returns>
        string ShowLoading(string text);

        /// <summary>
        /// ローディング表示を閉じます。
        /// </summary>
        /// <param name="loadingId">ShowLoading の返したID、nullならすべて</param>
        void CloseLoading(string loadingId = null);

        /// <summary>
        /// 端末の種類を取得します。
        /// </summary>
        Devices GetDeviceType();

        /// <summary>
        /// アプリのバージョンを取得します。
        /// </summary>
        Version GetVersion();

        /// <summary>
        /// アプリに同梱したリソース("Sound/paper.mp3" など)の参照パスを取得します。
        /// </summary>
        /// <param name="path">リソースフォルダからの相対パス</param>
        string GetResourcePath(string path);

        /// <summary>
        /// HTTP通信クライアントを生成します。
        /// </summary>
        IWebClient CreateWebClient();

        /// <summary>
        /// ゲームサーバーとの通信クライアントを生成します。
        /// </summary>
        IServiceClient CreateService();

        /// <summary>
        /// シナリオローダーを生成します。
        /// </summary>
        T CreateScenarioLoader<T>() where T : IScenarioLoader;

        /// <summary>
        /// アップロードするファイルを選択します。
        /// </summary>
        /// <param name="type">選択するリソースの種類</param>
        /// <returns>選択したファイルの内容、キャンセル時はnull</returns>
        Task<Stream> SelectFile(ResourceType type);

        /// <summary>
        /// Webページを開きます。
        /// </summary>
        /// <param name="url">URL</param>
        void OpenWebPage(string url);
    }
}
