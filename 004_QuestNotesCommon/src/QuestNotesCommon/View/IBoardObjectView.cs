using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.View;
using System.Collections.Generic;

namespace QuestNotesCommon.View
{
	/// <summary>
	/// ボード上のオブジェクトのインターフェースです。
	/// </summary>
	public interface IBoardObjectView
	{
		/// <summary>
		/// コメントによる移動かどうかを取得します。
		/// </summary>
		bool IsManualMove { get; }

		/// <summary>
		/// エンティティを取得します。
		/// </summary>
		BoardObject BoardObject { get; }

		/// <summary>
		/// 数値メッセージを表示します。
		/// </summary>
		/// <param name="text">テキスト</param>
		/// <param name="effect">エフェクトの種類</param>
		void ShowNumericMessage(string text, EffectType effect);

		/// <summary>
		/// 点滅させます。
		/// </summary>
		/// <param name="isLoop">ループさせるか</param>
		void Flash(bool isLoop = false);

		/// <summary>
		/// 再描画を行います。
		/// </summary>
		/// <param name="isFlashEnd">点滅終了中で無い場合に終了させるか</param>
		void Refresh(bool isFlashEnd = true);

		/// <summary>
		/// 会話ウィンドウを表示します。
		/// </summary>
		void ShowRoom(Room room);

		/// <summary>
		/// 会話ウィンドウを削除します。
		/// </summary>
		void DeleteRoom();

		/// <summary>
		/// 別の場所にジャンプします。
		/// </summary>
		void Jump(Location targetLocation);

		/// <summary>
		/// 選択します。
		/// </summary>
		void Select();

		/// <summary>
		/// アクションアイコンを表示します。
		/// </summary>
		/// <param name="action">アクションデータ</param>
		/// <returns>非同期タスク</returns>
		System.Threading.Tasks.Task ShowActionIcon(IActionData action);

		/// <summary>
		/// アクションアイコンを追加します。
		/// </summary>
		/// <param name="action">アクションデータ</param>
		void AddActionIcon(IActionData action);

		/// <summary>
		/// テキストを表示します。
		/// </summary>
		/// <param name="text">テキスト</param>
		/// <param name="color">テキストの色</param>
		/// <returns>処理の完了を表すタスク</returns>
		System.Threading.Tasks.Task ShowText(string text, Color color);

		/// <summary>
		/// 意志のアイコンを表示します。
		/// </summary>
		/// <param name="wills">意志の配列</param>
		/// <returns>処理の完了を表すタスク</returns>
		System.Threading.Tasks.Task ShowWills(IEnumerable<WillType> wills);

		/// <summary>
		/// 状態アイコンを表示します。
		/// </summary>
		/// <param name="condition">状態</param>
		void ShowConditionIcon(Condition condition);

		/// <summary>
		/// アイコンを消します。
		/// </summary>
		void HideIcon();

		/// <summary>
		/// 射程線を表示します。
		/// </summary>
		/// <param name="location">表示座標</param>
		void ShowTargetLine(Location location);

		/// <summary>
		/// 射程線を非表示にします。
		/// </summary>
		/// <param name="location">表示座標</param>
		void HideTargetLine(Location location);

		/// <summary>
		/// 発言します。
		/// </summary>
		/// <param name="type">発言の種類</param>
		void Speak(ChatMessageType type);

		/// <summary>
		/// タグを表示します。
		/// </summary>
		void ShowCharacterTag();

		/// <summary>
		/// タグを非表示にします。
		/// </summary>
		void HideCharacterTag();
	}
}
