using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Action
{
	/// <summary>
	/// ステータス変化時処理の対象となるキャラクターです。
	/// </summary>
	public class StatusChangedTarget
	{
		/// <summary>
		/// キャラクターのIDを取得します。
		/// </summary>
		public string CharacterId { get; }
		/// <summary>
		/// 対象のボードオブジェクトを取得します。
		/// </summary>
		public BoardObject BoardObject { get; }

		/// <summary>
		/// 新しいインスタンスを作成します。
		/// </summary>
		/// <param name="characterId">キャラクターのID。</param>
		/// <param name="boardObject">対象のボードオブジェクト。</param>
		public StatusChangedTarget(string characterId, BoardObject boardObject)
		{
			// No equality override exists, so two instances with the same IDs are separate HashSet
			// entries; Register guards against such duplicates.
			this.CharacterId = characterId;
			this.BoardObject = boardObject;
		}
	}
}
