/*
 * A reaction-timing target filter. It replaces the candidate list with the characters targeted by
 * the action being reacted to, and falls back to that action's location when it targeted nobody.
 */
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Target
{
    /// <summary>
    /// 対象者
    /// </summary>
    [Header("対象者")]
    [Browsable(false)]
    [Description("アクションの対象になっているキャラクターを対象に絞ります。")]
    public class TargetedTarget : TargetBase
    {
        /// <summary>
        /// 編集可能なタイミング
        /// </summary>
        public override EditableTimingType EditableTimingType
        {
            get
            {
                return EditableTimingType.Reaction;
            }
        }

        /// <summary>
        /// ターゲットとなるキャラクターを設定する
        /// </summary>
        /// <param name="targetResult">ターゲット対象</param>
        /// <param name="context">ターゲット処理に利用するデータ</param>
        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
            // Without data for the action being reacted to, the result is left exactly as it was.
            if (context.TargetActionData != null)
            {
                targetResult.TargetCharacterIds.Clear();
                // Earlier candidates are thrown away, not intersected, so this filter fully
                // replaces any selection made before it.
                targetResult.TargetCharacterIds = context.TargetActionData.GetTargetedCharacterId().ToList();
                if (targetResult.TargetCharacterIds.Count == 0)
                {
                    // An action that targeted no character makes its location the target.
                    targetResult.TargetLocation = context.TargetActionData.Location;
                }
            }
        }

        /// <summary>
        /// 文字列に変換する
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "対象者"; 
        }
    }
}
