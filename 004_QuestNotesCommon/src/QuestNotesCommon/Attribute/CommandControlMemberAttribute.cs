/*
 * Marks a property with the kind of target it refers to and looks that kind up by property name on
 * an object, giving None when the property or the attribute is absent.
 */
using System;
using System.Linq;
using System.Reflection;

namespace QuestNotesCommon.Attribute
{
	/// <summary>
	/// コマンドのプロパティが指す対象の種類を表す属性
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class CommandControlMemberAttribute : System.Attribute
	{
		public CommandControlMemberType Type { get; set; }

		public CommandControlMemberAttribute(CommandControlMemberType type)
		{
			this.Type = type;
		}

		/// <summary>
		/// オブジェクトのプロパティが指す対象の種類を取得します。属性がない場合はNoneです。
		/// </summary>
		public static CommandControlMemberType GetType(object value, string propertyName)
		{
			PropertyInfo property = value.GetType().GetProperty(propertyName);
			if (property == null)
			{
				return CommandControlMemberType.None;
			}
			// Inherited attributes count too, and only the first match is used.
			CommandControlMemberAttribute attribute = property.GetCustomAttributes(typeof(CommandControlMemberAttribute), true).OfType<CommandControlMemberAttribute>().FirstOrDefault();
			if (attribute == null)
			{
				return CommandControlMemberType.None;
			}
			return attribute.Type;
		}
	}
}
