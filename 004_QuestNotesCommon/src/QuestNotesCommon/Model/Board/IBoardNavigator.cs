using System;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Command;

namespace QuestNotesCommon.Model.Board
{
    /// <summary>
    /// ボードナビゲーターのインターフェース
    /// </summary>
    public interface IBoardNavigator
    {
        /// <summary>
        /// ナビゲートコマンドを取得、設定する。
        /// </summary>
        NavigateCommand CurrentNavigateCommand { get; set; }
        
        /// <summary>
        /// ナビゲートの開始時にに発生する。
        /// </summary>
        event EventHandler Navigating;

        /// <summary>
        /// ナビゲートの完了時に発生する。
        /// </summary>
        event EventHandler<EventArgs<NavigateCommand>> Navigated;

        /// <summary>
        /// 一度入った盤面に戻る
        /// </summary>
        void ReturnEnterBoard();

        /// <summary>
        /// ホームポイントに戻る
        /// </summary>
        void ReturnHomePointAsync();

        /// <summary>
        /// クエストポイントに戻る
        /// </summary>
        void ReturnQuestPointAsync();

        /// <summary>
        /// 盤面への移動リクエスト（盤面上に居ることを表明させる）
        /// </summary>
        /// <param name="boardId">盤面Id</param>
        void NavigateRequestOnBoard(string boardId);

        /// <summary>
        /// 画面遷移リクエスト
        /// </summary>
        /// <param name="boardId">盤面Id</param>
        /// <param name="isAllowCancel">キャンセルを許可する場合は、true そうでなければ、false</param>
        void NavigateRequest(string boardId, bool isAllowCancel);

        /// <summary>
        /// 画面遷移リクエスト
        /// </summary>
        /// <param name="boardId">盤面Id</param>
        /// <param name="isAllowCancel">キャンセルを許可する場合は、true そうでなければ、false</param>
        /// <param name="location">地点</param>
        void NavigateRequest(string boardId, bool isAllowCancel, Location location);

        /// <summary>
        /// ユーザー起動による画面遷移リクエスト
        /// </summary>
        /// <param name="boardId">盤面Id</param>
        void NavigateRequestByUser(string boardId);

        /// <summary>
        /// 画面遷移データを使用して、ナビゲートを行う。
        /// </summary>
        void Navigate(BoardNavigateRequest boardId);

        /// <summary>
        /// ナビゲートをキャンセルする。
        /// </summary>
        void Cancel();

        /// <summary>
        /// ナビゲート先のロードを行う。
        /// </summary>
        void StartLoad();
    }
}
