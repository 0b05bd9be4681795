/*
 * Container for variables shared between players. ReflectOriginal and Restore commit or roll back
 * a value against OriginalValue, and the Locker helpers store and compare update stamps so that
 * older updates can be recognised.
 */
using System;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Variable
{
    /// <summary>
    /// 複数のプレイヤーで共有する変数（グローバル・パーティー・ボード）のコンテナ
    /// 元の値(OriginalValue)への復元・反映と、最終更新日時(Locker)による更新の検証を行う
    /// </summary>
    /// <typeparam name="T">共有変数エンティティ</typeparam>
    public class SharedVariableContainer<T> : VariableContainer<T>, ISharedVariableContainer where T : class, ISharedVariable, new()
    {
        /// <summary>
        /// 現在の値を元の値として確定する
        /// </summary>
        public void ReflectOriginal(string id)
        {
            // Cached array lists are written back into Value first, so in-place list edits are
            // included in the committed original.
            SerializeCollectionData();
            var variable = Find(id);
            if (variable != null)
            {
                variable.OriginalValue = variable.Value;
            }
        }

        /// <summary>
        /// 値を元の値に戻す
        /// </summary>
        public void Restore(string id)
        {
            var variable = Find(id);
            if (variable != null)
            {
                // Passing true discards any cached list, so the next array read rebuilds it from
                // the restored value.
                Set(id, variable.OriginalValue, true);
            }
        }

        public void SetLocker(string id, string locker)
        {
            var variable = Find(id);
            if (variable != null)
            {
                variable.Locker = locker;
            }
        }

        public string GetLocker(string id)
        {
            var variable = Find(id);
            return variable == null ? null : variable.Locker;
        }

        /// <summary>
        /// 受け取った更新が、手元の値より新しいかどうかを検証する
        /// </summary>
        /// <param name="id">変数ID</param>
        /// <param name="locker">受け取った更新の最終更新日時（JSON）</param>
        public bool ValidateLocker(string id, string locker)
        {
            var variable = Find(id);
            // If the variable is unknown or either stamp is empty, the update is accepted.
            if (variable == null || string.IsNullOrEmpty(variable.Locker) || string.IsNullOrEmpty(locker))
            {
                return true;
            }
            // The incoming stamp is compared with LastUpdate, not with the stored Locker text;
            // equal times are accepted.
            return SerializeUtility.DeserializeJson<DateTime>(locker) >= variable.LastUpdate;
        }
    }
}
