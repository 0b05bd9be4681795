/*
 * Shared base for the four variable editors: subclasses say where declarations, retired ids and
 * values live, and this class adds and deletes variables against those places. Add checks for a
 * duplicate id, enforces the declaration limit and seeds an empty value. Delete asks for
 * confirmation, then clears the variable from its value, the server, the container and both lists.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.ViewModel.Editor.Variable
{
	public abstract class VariableEditorViewModelBase
	{
		/// <summary>
		/// 変数宣言の最大所持数
		/// </summary>
		const int MaxDeclareCount = 50;

		protected abstract IList<VariableDeclare> GetDeclares();

		/// <summary>
		/// 廃止した変数宣言が格納されたプロパティから目的のリストを返す
		/// ない場合はnullを返す
		/// </summary>
		/// <returns></returns>
		protected abstract IList<string> GetObsoleteDeclares();

		/// <summary>
		/// 変数を保有するコンテナを返す
		/// </summary>
		/// <returns></returns>
		protected abstract IVariableContainer GetContainer();

		protected abstract VariableType Type { get; }

		protected abstract string Name { get; }

		/// <summary>
		/// 変数を削除するかどうかの確認を取る
		/// </summary>
		/// <param name="variable"></param>
		/// <returns></returns>
		Task<bool?> ConfirmDelete(IVariable variable)
		{
			var text = string.Format("変数[{0}]を完全に削除してしまってよろしいですか？", variable.PrivateId);
			return DependencyUtility.Current.ShowNotifyTaskAsync(text, NotifyWindowButton.OKCancel, NotifyWindowType.Caution);
		}

		/// <summary>
		/// 変数(Set/Get)を削除する
		/// この時、ValueTreeにより変数の値も削除される
		/// </summary>
		/// <param name="variable"></param>
		/// <returns></returns>
		public Task<bool> Delete(IVariable variable)
		{
			var taskSource = new TaskCompletionSource<bool>();

			// The returned task completes only after the dialog is answered. Cancel, or any answer
			// other than true, resolves it to false with nothing removed.
			this.ConfirmDelete(variable).ContinueWithOnDispatcher(task =>
			{
				if(task.Result != true)
				{
					taskSource.SetResult(false);
					return;
				}


				// 変数を削除する

				// ローカルの変数をkillする
				variable.Value = null;

				// サーバ側で保存する
				UserDataManager.VariableManager.Save(variable.PrivateId, null);

				// 一時保存コンテナから消す
				this.GetContainer().Delete(variable.PrivateId);

				// リストから消す
				var declares = GetDeclares();
				// A null declaration list, as for local variables, skips this step, and the
				// retired id list below is handled the same way.
				var declare = declares != null ? declares.FirstOrDefault(p => p.VariableId == variable.PrivateId) : null;
				if (declare != null)
				{
					declares.Remove(declare);
				}

				var obsoletes = this.GetObsoleteDeclares();
				if (obsoletes != null)
				{
					obsoletes.Remove(variable.PrivateId);
				}

				// 完了通知を返す
				taskSource.SetResult(true);
			});

			return taskSource.Task;
		}

		/// <summary>
		/// IDからVariableDeclareを取得する
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public VariableDeclare Get(string id)
		{
			var declares = this.GetDeclares();
			if (declares != null)
			{
				return declares.Where(p => p.VariableId == id).FirstOrDefault();
			}

			return null;
		}

		/// <summary>
		/// VariableDeclareで宣言された変数を追加する
		/// </summary>
		/// <param name="declare"></param>
		/// <returns></returns>
		public bool Add(VariableDeclare declare)
		{
			// The duplicate check asks VariableManager, not the declaration list, so an id already
			// known there is refused before the limit is checked.
			if (UserDataManager.VariableManager.Get(declare.VariableId) != null)
			{
				UserDataManager.MainView.LogView.AddMessage("同一のIDの変数が存在します。");
				return false;
			}

			var declares = this.GetDeclares();
			if (declares != null)
			{
				// With 49 declarations the new one is added as the 50th, and at 50 it is refused.
				// The message text states 50 on its own, so it must follow any change to
				// MaxDeclareCount.
				if (declares.Count() >= MaxDeclareCount)
				{
					UserDataManager.MainView.LogView.AddMessage(string.Format("{0}は50個まで宣言できます。", Name));
					return false;
				}
				else
				{
					declares.Add(declare);
				}
			}

			var container = GetContainer();

			if (container == null)
			{
				return false;
			}

			// The new variable starts as an empty ObservableCollection when declared as a
			// collection, and as an empty string otherwise.
			if (declare.IsCollection)
			{
				container.SetCollection(declare.VariableId, new System.Collections.ObjectModel.ObservableCollection<string>());
			}
			else
			{
				container.Set(declare.VariableId, "");
			}

			return true;
		}
	}
}
