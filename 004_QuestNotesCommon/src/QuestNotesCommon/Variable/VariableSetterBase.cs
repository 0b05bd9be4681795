/*
 * Abstract base for variable setters. Each subclass supplies its script name, value type, script
 * text and synchronous GetValue. The base provides the display name from the Header attribute, an
 * icon path, a default async wrapper, boolean reading, and shared helpers for building script text
 * and picking items from collections. The XmlInclude list lets XmlSerializer write and read the
 * listed subclasses through a base-typed reference.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Enum = System.Enum;
using Bridge;

namespace QuestNotesCommon.Variable
{
	[XmlInclude(typeof(CharacterVariableSetter))]
	[XmlInclude(typeof(CharacterItemVariableSetter))]
	[XmlInclude(typeof(CharacterSkillVariableSetter))]
	[XmlInclude(typeof(RandomVariableSetter))]
	[XmlInclude(typeof(RandomDiceVariableSetter))]
	[XmlInclude(typeof(ScenarioVariableSetter))]
	[XmlInclude(typeof(VariableVariableSetter))]
	[XmlInclude(typeof(VariableVariableSetterAliase))]
	[XmlInclude(typeof(EnvironmentVariableSetter))]
	[XmlInclude(typeof(EffectVariableSetter))]
	[XmlInclude(typeof(ControlVariableSetter))]
	[XmlInclude(typeof(WebVariableSetter))]
	[XmlInclude(typeof(TargetVariableSetter))]
	[XmlInclude(typeof(EventVariableSetter))]
	[XmlInclude(typeof(DateTimeVariableSetter))]
    [XmlInclude(typeof(BoardVariableSetter))]
    [Reflectable(Inherits = true)]

    public abstract class VariableSetterBase : IVariableGetter, ISerializedCloneable
	{
		#region プロパティ

		[XmlIgnore]
		public abstract string VariableName { get; }

		[XmlIgnore]
		public abstract VariableValueType ValueType { get; }

		[XmlIgnore]
		public string Name => HeaderAttribute.GetText(this);


		[XmlIgnore]
		public string Image => DependencyUtility.Current.GetResourcePath("Image/Variable/") +
		                       GetType().Name + ".png";

		#endregion

		#region メソッド

		public virtual Task<string> GetValueAsync(EventInvoker eventInvoker)
		{
			// Runs the synchronous GetValue through TaskUtility.Run; subclasses that may wait on
			// the server override this instead.
			return PhoneGapSharpCore.Utility.TaskUtility.Run(() => GetValue(eventInvoker));
		}

		public object GetTypeObject()
		{
			return ReflectionUtility.GetPropertyValue(this, "Type");
		}

		public bool GetValueAsBoolean(EventInvoker eventInvoker)
		{
			// Matches only the exact text True that bool.ToString produces, as
			// ScenarioVariableSetter's State branch returns; a lower-case true gives false.
			return GetValue(eventInvoker) == true.ToString();
		}

		public abstract string ToScript();

		public abstract IEnumerable<string> GetExpression();

		public abstract string GetValue(EventInvoker eventInvoker);

		[Header("参照保存")]
		[Description("値ではなく参照を変数に保存します。")]
		public bool IsRefered { get; set; }
		protected string CreateString(string type, string value,
			string indexString)
		{
			// Example: with VariableName random, type null and value 10 the result is \random[10];
			// type Name with an empty value and index 2 gives \random.Name[2]. With no type the
			// index is dropped.
			var indexStringWrapped = "";
			if (!string.IsNullOrEmpty(indexString))
			{
				indexStringWrapped = $"[{indexString}]";
			}

			if (string.IsNullOrEmpty(type))
			{
				return $"\\{VariableName}[{value}]";
			}
			else
			{
				if (string.IsNullOrEmpty(value))
				{
					return $"\\{VariableName}.{type}{indexStringWrapped}";
				}
				return $"\\{VariableName}[{value}].{type}{indexStringWrapped}";
			}
		}

		public string GetCollectionOrIndexedData(IList<string> items, int? index)
		{
			if (index != null)
			{
				if (items.Count > index.Value)
				{
					return items[index.Value];
				}
				// Example: for items a and b, index 1 returns b and index 2 returns an empty
				// string.
				return "";
			}
			return SerializeUtility.SerializeList(items);
		}
		#endregion
	}
}
