using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Log;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuestNotesCommon.View
{
	/// <summary>
	/// メイン画面のインターフェースです。
	/// </summary>
	public interface IMainView
	{
		/// <summary>
		/// 成功画面を表示します。
		/// </summary>
		void ShowClearQuestView();

		/// <summary>
		/// 失敗画面を表示します。
		/// </summary>
		void ShowGameOverView();

		/// <summary>
		/// 会話ビューを取得します。
		/// </summary>
		IRoomView RoomView { get; }

		/// <summary>
		/// 会話ビューのリストを取得します。
		/// </summary>
		IList<ITalkView> TalkViews { get; }

		/// <summary>
		/// ログビューを取得します。
		/// </summary>
		ILogView LogView { get; }

		/// <summary>
		/// 広告ビューを取得します。
		/// </summary>
		IAdView AdView { get; }

		/// <summary>
		/// ボードビューを取得します。
		/// </summary>
		IBoardView BoardView { get; }

		/// <summary>
		/// システムメッセージビューを取得します。
		/// </summary>
		ISystemMessageView SystemMessageView { get; }

		/// <summary>
		/// 通知ビューを取得します。
		/// </summary>
		INotifyView NotifyView { get; }

		/// <summary>
		/// 背景イメージを設定します。
		/// </summary>
		/// <param name="filePath">ファイルパス</param>
		/// <returns>処理結果</returns>
		Task<bool> SetBackgroundImage(string filePath);

		/// <summary>
		/// ボードを使用可能かを取得または設定します。
		/// </summary>
		bool IsEnabledBoard { get; set; }

		/// <summary>
		/// 待機ウィンドウを表示します。
		/// </summary>
		/// <param name="canCancel">キャンセル可能かどうか</param>
		void ShowWaitingWindow(bool canCancel);

		/// <summary>
		/// クエスト準備ビューを表示します。
		/// </summary>
		/// <param name="scenarioId">シナリオID</param>
		void ShowQuestWindow(string scenarioId);

		/// <summary>
		/// 会話ビューを表示します。
		/// </summary>
		/// <param name="characterId">キャラクターID</param>
		void ShowTalkView(string characterId);

		/// <summary>
		/// メールビューを表示します。
		/// </summary>
		/// <param name="mail">メール</param>
		void ShowMailView(Mail mail);

		/// <summary>
		/// 待機ウィンドウを閉じます。
		/// </summary>
		void CloseWaitingWindow();

		/// <summary>
		/// ボードに参加します。
		/// </summary>
		void JoinBoard(Board board);

		/// <summary>
		/// 座標にスクロールします。
		/// </summary>
		void FocusBoard(Location location);

		/// <summary>
		/// タグを表示します。
		/// </summary>
		void ShowCharacterTag(Character character, MessageLog message = null);

		/// <summary>
		/// システムメッセージを表示します。
		/// </summary>
		void ShowSystemMessage(string content);

		/// <summary>
		/// イベント開始時の処理を行います。
		/// </summary>
		void OnStartEvent();

		/// <summary>
		/// イベント終了時の処理を行います。
		/// </summary>
		void OnEndEvent();
	}
}
