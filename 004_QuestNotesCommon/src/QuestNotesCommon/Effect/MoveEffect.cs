using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// 移動
    /// </summary>
    [Header("移動")]
    [Description("対象を移動させます。")]
    public class MoveEffect : ValueEffectBase
    {


        /// <summary>
        /// 表示用の文字列を返します。
        /// isContinue : 次の処理が自分以外である事を示す。
        /// </summary>
        /// <returns></returns>
        public override string ToString(bool isContinue)
        {
            var statusText = GetStatusText();
            var prm = GetValueString(this.EffectData.DependencyStatus != TargetStatus.None);
            var connector = "する。";
            if (isContinue) connector = "し、";

            return string.Format("{0}{1}移動{2}", statusText, prm, connector);
        }

        /// <summary>
        /// 効果を実行します。
        /// </summary>
        /// <param name="currentData"></param>
        /// <param name="action"></param>
        public override void Run(IActionData currentData, IActionData action = null)
        {
            //移動用のコンテキストを取得
            var context = new MoveContext();
            //移動用のコンテキストのIDをタグに入れる
            this.EffectData.Tag = context.Id;
            this.EffectData.ActualValue = GetEffectValue(currentData, action, true);


            var character = currentData.Character;
            if (character != null && character.HasCondition(ConditionType.Move))
            {
                currentData.HitResult = HitResult.FailedByCondition;
            }
        }
    }

}
