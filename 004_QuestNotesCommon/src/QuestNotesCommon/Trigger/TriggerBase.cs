/*
 * Base of every trigger: subclasses override the actual check, and IsTriggered flips that result
 * when the trigger is marked as a counter trigger. The XmlInclude list lets the serializer read
 * and write each subclass through this base type. A revision value can be pushed in from outside
 * for subclasses to use in their thresholds. GetConnectString shapes the closing words of their
 * descriptive text so that counter triggers read as negations.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Trigger
{
	[XmlInclude(typeof(RandomTrigger))]
	[XmlInclude(typeof(RoundTrigger))]
	[XmlInclude(typeof(PlotTrigger))]
	[XmlInclude(typeof(MultiTrigger))]
	[XmlInclude(typeof(ItemTrigger))]
	[XmlInclude(typeof(SkillTrigger))]
	[XmlInclude(typeof(VariableCollectionTrigger))]
	[XmlInclude(typeof(CharacterSkillTrigger))]
	[XmlInclude(typeof(ActionDataTrigger))]
	[XmlInclude(typeof(CountTrigger))]
	[XmlInclude(typeof(ActionOwnerReactionTrigger))]
	[XmlInclude(typeof(EffectTrigger))]
	[XmlInclude(typeof(CharacterIdTrigger))]
	[Bridge.Reflectable(Inherits = true)]
	[XmlInclude(typeof(ActionTrigger))]
	[XmlInclude(typeof(TargetActionTrigger))]
	[XmlInclude(typeof(RangeTrigger))]
	[XmlInclude(typeof(SideTrigger))]
	[XmlInclude(typeof(ConditionTrigger))]
	[XmlInclude(typeof(SexTrigger))]
	[XmlInclude(typeof(AgeTrigger))]
	[XmlInclude(typeof(StatusTrigger))]
	[XmlInclude(typeof(ClassTrigger))]
	[XmlInclude(typeof(TargetTrigger))]
	[XmlInclude(typeof(EffectTypeReactionTrigger))]
	[XmlInclude(typeof(EffectDependencyTypeReactionTrigger))]
	[XmlInclude(typeof(ActionTypeReactionTrigger))]
	[XmlInclude(typeof(EffectTypeReactionPassiveTrigger))]
	[XmlInclude(typeof(ActionTypeReactionPassiveTrigger))]
	[XmlInclude(typeof(EquipTrigger))]
	[XmlInclude(typeof(ActionTargetReactionTrigger))]
	[XmlInclude(typeof(CharacterItemTrigger))]
	[XmlInclude(typeof(VariableTrigger))]
	public class TriggerBase : ISerializedCloneable
    {

		[XmlIgnore]
		public virtual EditableTimingType EditableTimingType
		{
			get
			{
				return EditableTimingType.All;
			}
		}

		public bool IsCounterTrigger
		{
			get;
			set;
		}

		
		public virtual bool IsTriggered(TriggerContext context)
		{

			// Comparing with IsCounterTrigger acts as an exclusive or: true with false gives true,
			// true with true gives false, and false with true gives true.
			return this.IsTriggeredActual(context) != this.IsCounterTrigger;
		}

		protected virtual bool IsTriggeredActual(TriggerContext context)
		{

			// Triggers that do not override the check always pass, or always fail when marked as
			// counter triggers.
			return true;
		}


		[XmlIgnore]
		public string Name
		{
			get
			{


				return HeaderAttribute.GetText(this, null);
			}
		}

		[XmlIgnore]
		public string Image
		{
			get
			{
				// For StatusTrigger, this is the resolved "Image/Trigger/" path followed by
				// "StatusTrigger.png".
				return DependencyUtility.Current.GetResourcePath("Image/Trigger/") + this.GetType().Name + ".png";
			}
		}

		[XmlIgnore]
		protected int Revision
		{
			get;
			private set;
		}

        /// <summary>
        /// Subclasses can read Revision, but only this method can set it.
        /// </summary>
        public virtual void ApplyRevision(int value)
        {

            this.Revision = value;
        }


		protected string GetConnectString(string beforeText = null)
		{
			if (!string.IsNullOrEmpty(beforeText))
			{
				// Each ending branch returns the text unchanged unless the trigger is a counter
				// trigger, in which case the final kana is swapped for a negative ending.
				if (beforeText.EndsWith("い"))
				{
					if (this.IsCounterTrigger)
					{
						beforeText = beforeText.Remove(beforeText.Length - 1);
						beforeText = beforeText + "くない";
						return beforeText;
					}
					else
					{
						return beforeText;
					}

				}
				else if (beforeText.EndsWith("む"))
				{
					if (this.IsCounterTrigger)
					{
						beforeText = beforeText.Remove(beforeText.Length - 1);
						beforeText = beforeText + "まない";
						return beforeText;
					}
					else
					{
						return beforeText;
					}
				}
				else if (beforeText.EndsWith("する"))
				{
					if (this.IsCounterTrigger)
					{
						// "する" is tested before "る" because it also ends in "る"; otherwise only
						// one character would be cut, and "する" would become "すない" instead of
						// "しない".
						beforeText = beforeText.Remove(beforeText.Length - 2);
						beforeText = beforeText + "しない";
						return beforeText;
					}
					else
					{
						return beforeText;
					}
				}
				else if (beforeText.EndsWith("る"))
				{
					if (this.IsCounterTrigger)
					{
						// Example: "いる" from TargetTrigger becomes "いない".
						beforeText = beforeText.Remove(beforeText.Length-1);
						beforeText = beforeText + "ない";
						return beforeText;
					}
					else
					{
						return beforeText;
					}
				}
				else if (beforeText.EndsWith("の"))
				{
					// A trailing "の" is stripped here so that it is not doubled when the ending
					// below is appended.
					beforeText = beforeText.Remove(beforeText.Length - 1);
				}
			}
			// Null or empty input gives just "の", or "ではない" for a counter trigger.
			var t = beforeText + "の";
			if (this.IsCounterTrigger)
			{
				t = beforeText + "ではない";
			}
			return t;
		}

	}
}
