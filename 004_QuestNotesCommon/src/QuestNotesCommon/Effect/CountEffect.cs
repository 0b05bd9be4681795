/*
 * Keeps a named counter condition on a character, raising or lowering its count and removing it at
 * zero. CountData describes the counter, with its id, name, maximum, growth per support point,
 * thumbnail and carried effects, and is stored as EffectData's tag object. The change amount is
 * kept as the string Value. Run finds the target, adds the amount to any existing count, clamps
 * the total, and records either GetCondition with the serialized condition or ClearCondition with
 * the type id. The consumer later adds or deletes the condition on the target and refreshes its
 * board view.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Enums;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using PhoneGapSharpCore;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// Definition of one counter; new instances start with Max 5.
    /// </summary>
    public class CountData : StructuralObjectBase, ISerializedCloneable
    {
        [Header("カウント名")]
        [Description("カウント名を設定します。")]
        public string Name { get; set; }

        [Header("状態ID")]
        [Description("状態IDを設定します。")]
        public string TypeId { get; set; }

        [Header("最大数")]
        [Description("最大数を設定します。")]
        public int Max { get; set; }

        /// <summary>
        /// When nonzero, each support point raises the maximum by this much instead of adding to
        /// the count.
        /// </summary>
        [Header("最大数成長")]
        [Description("最大数成長を設定します。")]
        public int SupportGrow { get; set; }

        [Header("サムネイル")]
        [Description("サムネイルを設定します。")]
        public string Thumbnail { get; set; }

        [Header("エフェクト")]
        [Description("エフェクトを設定します。")]
        public List<Model.Effect.EffectData> EffectList { get; set; }

        public CountData()
        {
            Max = 5;
        }
    }

    [Header("カウント")]
    [Description("状態の進行度を操作します。")]
    public class CountEffect : EffectBase
    {
        [Header("カウント")]
        [Description("進行度を設定します。")]
        public CountData CountData { get; set; }

        /// <summary>
        /// Count change as text, copied to and from EffectData.Value; a negative amount lowers the
        /// count.
        /// </summary>
        [Header("カウント数")]
        [Description("補正する値を設定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public string Value { get; set; }


        /// <summary>
        /// Falls back to a fresh CountData with the default Max, so later code can read its members
        /// without a null check.
        /// </summary>
        protected override void SetEffect()
        {
            var data = EffectData.GetTagObject<CountData>();
            if (data != null)
            {
                CountData = data;
            }
            else
            {
                CountData = new CountData();
            }

            Value = EffectData.Value;
        }

        /// <summary>
        /// Writes CountData and Value back into EffectData, mirroring SetEffect.
        /// </summary>
        public override void DataReflect()
        {
            EffectData.SetTagObject(CountData);
            EffectData.Value = Value;
        }

        /// <summary>
        /// Nothing is recorded when the target character is not in the container.
        /// </summary>
        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            var character = DataContainerManager.CharacterContainer.Get(EffectData.TargetCharacterId);
            if (character != null)
            {
                EffectData.ActualValue = 1;

                var condition = character.Condition.Where(p => p.Type == CountData.TypeId).FirstOrDefault();
                // Example: Max 5, SupportGrow 0, support 1, value 2 and an existing count of 3
                // gives 2+1+3=6, clamped to 5. With SupportGrow 2 instead, the maximum becomes 7
                // and the count 2+3=5.
                int count = EffectData.ValueInt;
                int max = CountData.Max;
                if (CountData.SupportGrow != 0)
                {
                    max += EffectData.SupportValue * CountData.SupportGrow;
                }
                else
                {
                    count += EffectData.SupportValue;
                }

                if (condition != null)
                {
                    if (condition.Count != null)
                    {
                        count += condition.Count.Value;
                    }
                }

                // The counter's maximum is applied first, then a hard cap of 99 for any maximum
                // above it.
                if (count > max)
                {
                    count = max;
                }

                if (count > 99)
                {
                    count = 99;
                }

                // A total of zero or below clears the condition by its type id instead of storing
                // a zero count.
                if (count <= 0)
                {
                    EffectData.ActualType = Model.Effect.EffectType.ClearCondition;
                    EffectData.Tag = CountData.TypeId;
                }
                else
                {
                    EffectData.ActualType = Model.Effect.EffectType.GetCondition;
                    // The condition is serialized into Tag so the consumer can rebuild it.
                    EffectData.Tag = SerializeUtility.Serialize(this.CreateCountCondition(count));
                }
            }
        }

        /// <summary>
        /// The condition receives CountData's EffectList reference, not a copy.
        /// </summary>
        private Condition CreateCountCondition(int count)
        {
            return new Condition()
            {
                IsVisible = true,
                Count = count,
                Type = CountData.TypeId,
                Name = CountData.Name,
                Thumbnail = CountData.Thumbnail,
                EffectList = CountData.EffectList,
            };
        }

        /// <summary>
        /// A null target is always accepted. A negative base value is rejected when the target has
        /// no such counter. Adding to a counter already at its maximum, computed as in Run, is also
        /// rejected: Max 5, current count 5, adding 1 returns false.
        /// </summary>
        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            if (target == null)
            {
                return true;
            }

            var condition = target.Condition.Where(p => p.Type == CountData.TypeId).FirstOrDefault();
            if (condition == null)
            {
                if (EffectData.ValueInt < 0)
                {
                    return false;
                }
            }

            if (condition != null)
            {
                if (condition.Count != null)
                {
                    int max = CountData.Max + (CountData.SupportGrow != 0 ? EffectData.SupportValue * CountData.SupportGrow : 0);
                    int count = EffectData.ValueInt + (CountData.SupportGrow != 0 ? 0 : EffectData.SupportValue);
                    if (count > 0 && condition.Count.Value >= max)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the same count and maximum rules as Run. A positive total reads as gaining and
        /// anything else as losing, with Math.Abs keeping the shown number positive; the "max" note
        /// appears only for a nonzero maximum. Example: value -2 with no support reads as losing 2.
        /// </summary>
        public override string ToString(bool isContinue)
        {
            int countValue = EffectData.ValueInt;
            int maxValue = CountData.Max;
            if (CountData.SupportGrow != 0)
            {
                maxValue += EffectData.SupportValue * CountData.SupportGrow;
            }
            else
            {
                countValue += EffectData.SupportValue;
            }

            var isGet = countValue > 0;
            string str = "失う。";
            if (isGet)
            {
                str = "取得";
                if (maxValue != 0)
                {
                    str += $"(最大{maxValue}つ)";
                }
                str += "する。";
            }

            var effects = "";
            // Carried effects are described as passive effects in parentheses.
            if (CountData.EffectList != null && CountData.EffectList.Any())
            {
                var effectStringBuilder = new EffectStringBuilder() { TimingType = SkillTimingType.Passive };
                effects = "(" + effectStringBuilder.GetEffectText(CountData.EffectList, true) + ")";
            }

            return $"{CountData.Name}({CountData.TypeId})カウンター{effects}を{Math.Abs(countValue)}つ{str}";
        }
    }

    [ConsumerType(typeof(CountEffect))]
    public class CountEffectConsumer : EffectConsumerBase<CountEffect>
    {
        /// <summary>
        /// Acts only when the effect ran. GetCondition rebuilds the condition from Tag; any other
        /// actual type is treated as a clear, using Tag as the type id. In both cases the status
        /// change is registered under the action owner.
        /// </summary>
        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            if (Effect.EffectData.IsEffected())
            {
                if (Effect.EffectData.ActualType == Model.Effect.EffectType.GetCondition)
                {
                    var condition = SerializeUtility.Deserialize<Condition>(Effect.EffectData.Tag);
                    if (condition != null)
                    {
                        targetCharacter.AddCountCondition(condition);
                        var boardObject = UserDataManager.Scene.GetBoardObject(targetCharacter.Id);
                        if (boardObject != null)
                        {
                            boardObject.View.ShowConditionIcon(condition);
                            boardObject.View.Refresh(true);
                        }
                    }
                }
                else
                {
                    targetCharacter.DeleteCountCondition(Effect.EffectData.Tag);
                    var boardObject = UserDataManager.Scene.GetBoardObject(targetCharacter.Id);
                    if (boardObject != null)
                    {
                        boardObject.View.Refresh(true);
                    }
                }

                UserDataManager.ActionManager.StatusChangeEventInvoker.Register(actionOwner.Id, targetCharacter.BoardObject);
            }

            return null;
        }
    }
}
