/*
 * Keeps only the candidate characters whose ids appear in the collection variable named by
 * VariableId, evaluated through the event invoker.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using System;
using System.Linq;
using System.Xml.Serialization;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Target
{
    [Description("変数に保持されているIDで対象に絞ります。")]
    [Header("変数")]
    public class VariableTarget : TargetBase
    {
        [Description("対象を保持している配列変数を指定します。")]
        [Header("配列変数ID")]
        [Required]
        [CommandControlMember(CommandControlMemberType.Variable)]
        public VariableId VariableId { get; set; }

        public VariableTarget()
        {
            VariableId = "";
        }

        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
            // Candidate order is preserved, and ids absent from the variable are dropped.
            // Duplicates in the candidate list are kept.
            var ids = VariableId.GetCollectionVariableValue(context.Invoker);
            targetResult.TargetCharacterIds = targetResult.TargetCharacterIds.Where(p => ids.Contains(p)).ToList();
        }

        /// <summary>
        /// 描画メソッドです。
        /// </summary>
        public override string ToString()
        {
            return "配列変数[" + VariableId + "]に含まれている";
        }
    }
}
