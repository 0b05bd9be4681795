/*
 * Run stamps EffectData.Tag with the acting character id and the effectable id joined by '@', for
 * example "c1@s5". RoundEffectConsumer then registers that EffectData with the board as a round
 * effect.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Utility;
using System;


namespace QuestNotesCommon.Effect
{
    [Header("ラウンド")]
    [Description("ラウンド終了時に効果を与えます。")]
    public class RoundEffect : EffectBase
    {
        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            var str = currentData.CharacterId + "@" + currentData.EffectableData.Id;

            EffectData.Tag = str;
        }

        public override EditableTimingType EditableTimingType
        {
            get { return EditableTimingType.Reaction | EditableTimingType.Action | EditableTimingType.Passive; }
        }

        /// <summary>
        /// Effects chained after this one are edited with Action timing.
        /// </summary>
        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            return EditableTimingType.Action;
        }

        public override string ToString(bool isContinue)
        {
            return string.Format("ラウンド終了時に、");
        }
    }
}
