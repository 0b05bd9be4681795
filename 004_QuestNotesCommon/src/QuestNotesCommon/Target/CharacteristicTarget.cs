/*
 * Filters and orders candidate characters by how close one status value, Type, is to a configured
 * number. Characters whose gap from Value exceeds 50 are dropped, and the rest are sorted nearest
 * first.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using System;
using System.Linq;
using System.Xml.Serialization;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Target;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Target
{
    [Description("指定した特性に一番近いキャラクターを対象にします。")]
    [Header("キャラクター特性")]
    public class CharacteristicTarget : TargetBase
    {
        public CharacteristicTarget()
        {
            Value = 50;
            Type = Statuses.Personality;
        }

        [Header("タイプ")]
        [Description("対象とする特性を設定します。")]
        [Category("特性")]
        public Statuses Type { get; set; }

        [Description("値を設定します。")]
        [Header("値")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<int> Value { get; set; }

        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
            // With Value 50, a status of 80 (gap 30) stays and one of 110 (gap 60) is dropped.
            // OrderBy is stable, so equal gaps keep candidate order. Value is evaluated against
            // the invoker on every comparison.
            var resultCharacters = targetResult.TargetCharacterIds.Select(p => DataContainerManager.CharacterContainer.Get(p)).WithoutNull().Where(p => GetAbsoluteValue(context.Invoker, p) <= 50).OrderBy(p => GetAbsoluteValue(context.Invoker, p));
            targetResult.TargetCharacterIds = resultCharacters.Select(p => p.Id).ToList();
        }

        /// <summary>
        /// Absolute gap between the character's status of Type and Value as evaluated for the
        /// invoker.
        /// </summary>
        private int GetAbsoluteValue(EventInvoker invoker, Character p)
        {
            return Math.Abs(p.GetStatusValue(Type) - Value.GetActualValue(invoker));
        }

        /// <summary>
        /// 描画メソッドです。
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}が{1}に近い",Type.GetText(), Value.GetActualValue());
        }
    }
}
