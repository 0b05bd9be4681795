/*
 * Base for rules that rewrite a sequence of die values. Subclasses choose which dice to replace in
 * Change and phrase themselves in ToString(isPast). The base supplies the replacement value from
 * To and the matching result text. XmlInclude names the three subclasses so XML serialization
 * works through the base type.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Utility;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using QuestNotesCommon.Model.Effect;



namespace QuestNotesCommon.Effect.DiceChanger
{
    [Bridge.Reflectable(Inherits = true)]
    [XmlInclude(typeof(AllDiceChanger))]
    [XmlInclude(typeof(OrderDiceChanger))]
    [XmlInclude(typeof(ValueDiceChanger))]
    public abstract class DiceChangerBase : ISerializedCloneable
    {
        /// <summary>
        /// Equals the To value that means reroll instead of a fixed face.
        /// </summary>
        public const int ReRoll = 0;

        public abstract IEnumerable<int> Change(IEnumerable<int> dices);

        public abstract string ToString(bool isPast);

        /// <summary>
        /// 変更先を0にすると再振りとなります。
        /// 0～6となります。
        /// </summary>
        [Description("変更先を指定します。")]
        [Header("変更先")]
        public int To { get; set; }


        /// <summary>
        /// Called once per replaced die, so each reroll is a fresh six-sided roll, independent of
        /// the others.
        /// </summary>
        protected int ChangeDice()
        {
            if (To == 0)
            {
                return DiceUtility.Roll(6, 1, DiceModifierType.None); ;
            }

            return To;
        }

        protected string GetToText(bool isPast)
        {
            if (isPast)
            {
                if (To == 0)
                {
                    return "振りなおした";
                }
                else
                {
                    return string.Format("{0}に変更した。", To);
                }
            }
            else
            {
                if (To == 0)
                {
                    return "振りなおす。";
                }
                else
                {
                    return string.Format("{0}に変更する。", To);
                }
            }
        }

        /// <summary>
        /// Splits HitDices at ActualValue. HitDices [6,5,2] with ActualValue 2 gives "[6,5] =&gt;
        /// [2]".
        /// </summary>
        public string GetResultText(EffectData data)
        {
            var leftDice = string.Join(",", data.HitDices.Take(data.ActualValue));
            var rightDice = string.Join(",", data.HitDices.Skip(data.ActualValue));

            return string.Format("[{0}] => [{1}]",
 leftDice, rightDice);
        }

        [XmlIgnore]
        public string Name { get { return HeaderAttribute.GetText<DiceChangerBase>(this, null); } }
    }
}
