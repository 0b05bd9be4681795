/*
 * Collects pairs of character and board object whose status changed, skipping duplicates. Invoke
 * later fires their status-change events one after another. Invoke empties the collection before
 * the events run, so anything registered during those events waits for the next Invoke.
 */
using System;
using System.Collections.Generic;
using QuestNotesCommon.Model.Entity;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Action
{
	/// <summary>
	/// ステータス変化時処理を保管するクラスです。
	/// </summary>
	public class StatusChangeEventInvoker
	{
		/// <summary>
		/// ステータス変化時処理の対象となるキャラクターのリストを取得します。
		/// </summary>
		public HashSet<StatusChangedTarget> StatusChangedList { get; }

		/// <summary>
		/// 新しいインスタンスを作成します。
		/// </summary>
		public StatusChangeEventInvoker()
		{
			this.StatusChangedList = new HashSet<StatusChangedTarget>();
		}

		/// <summary>
		/// クリアします。
		/// </summary>
		public void Clear()
		{
			this.StatusChangedList.Clear();
		}

		/// <summary>
		/// 処理を保管します。
		/// </summary>
		/// <param name="characterId">キャラクターID。</param>
		/// <param name="boardObject">処理の対象となるボードオブジェクトのコレクション。</param>
		public void Register(string characterId, BoardObject boardObject)
		{
			// Duplicates are found by character ID and board object ID, because
			// StatusChangedTarget does not override equality and the set alone would keep every
			// new instance.
			if (this.StatusChangedList.Where(p => p.CharacterId == characterId && p.BoardObject.Id == boardObject.Id).Any())
				return;

			StatusChangedTarget changed = new StatusChangedTarget(characterId, boardObject);
			this.StatusChangedList.Add(changed);
		}

		/// <summary>
		/// ステータスが変化した際に処理する内容を呼び出します。呼び出したのち、キャッシュは削除されます。
		/// </summary>
		/// <param name="operatorId">操作者のID。</param>
		/// <returns></returns>
		public Task<bool> Invoke(string operatorId)
		{
			// A snapshot is taken and the set is cleared before the events start.
			List<StatusChangedTarget> list = this.StatusChangedList.ToList();
			this.StatusChangedList.Clear();
			return TaskUtility.Sequence(list.Select(p =>
			{
				string id = p.CharacterId;
				// The "@board" marker is replaced by the operator when one is given; otherwise it
				// is passed on as is.
				if (id == ActionData.BoardEffectCharacterId && !string.IsNullOrEmpty(operatorId))
					id = operatorId;

				// Each event is wrapped in a factory and not started here, so TaskUtility.Sequence
				// decides when each one starts.
				return (Func<Task<bool>>)(() => p.BoardObject.InvokeStatusChangeEvent(id, true));
			}));
		}
	}
}
