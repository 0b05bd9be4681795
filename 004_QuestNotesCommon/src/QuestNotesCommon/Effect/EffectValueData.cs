/*
 * Holds a damage type, an element type and a value modifier for an effect value. The attributes
 * keep its members and its DamageData subtype available to reflection and XML serialization.
 */
using Bridge;
using PhoneGapSharpCore.Extend;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Effect.ValueModifier;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Trigger;
using System.Xml.Serialization;

namespace QuestNotesCommon.Effect
{
    [Reflectable(Inherits = true)]
    [XmlInclude(typeof(DamageData))]
    public class ElementValueData
    {
        public DamageType DamageType { get; set; }
        public ElementType ElementType { get; set; }
        public ValueModifierBase ValueModifier { get; set; }
    }
}
