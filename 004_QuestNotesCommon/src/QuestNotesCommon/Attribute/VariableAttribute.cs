/*
 * Tags enum fields with the kind of value a variable assignment takes and, where relevant, an enum
 * type; the static getters find the tag by reflection on the field named by the value, falling
 * back to Unknown or null.
 */
using System;
using System.Linq;

namespace QuestNotesCommon.Attribute
{
	/// <summary>
	/// 列挙値が変数に代入する値の種類を表す属性
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
	public class VariableAttribute : System.Attribute
	{
		/// <summary>
		/// 値の種類を取得します。
		/// </summary>
		public VariableValueType ValueType { get; private set; }

		/// <summary>
		/// 値の種類がEnumの場合の列挙型を取得します。
		/// </summary>
		public Type ValueEnumType { get; private set; }

		public VariableAttribute(VariableValueType valueType)
		{
			this.ValueType = valueType;
		}

		/// <summary>
		/// Only this overload sets ValueEnumType; the one-argument constructor leaves it null.
		/// </summary>
		public VariableAttribute(VariableValueType valueType, Type valueEnumType)
		{
			this.ValueType = valueType;
			this.ValueEnumType = valueEnumType;
		}

		/// <summary>
		/// 列挙値の値の種類を取得します。属性がない場合はUnknownです。
		/// </summary>
		public static VariableValueType GetValueType(Enum value)
		{
			VariableAttribute attribute = VariableAttribute.Get(value);
			if (attribute == null)
			{
				return VariableValueType.Unknown;
			}
			return attribute.ValueType;
		}

		/// <summary>
		/// 列挙値の値の列挙型を取得します。属性がない場合はnullです。
		/// </summary>
		public static Type GetValueEnumType(Enum value)
		{
			VariableAttribute attribute = VariableAttribute.Get(value);
			if (attribute == null)
			{
				return null;
			}
			return attribute.ValueEnumType;
		}

		private static VariableAttribute Get(Enum value)
		{
			Type type = value.GetType();
			// Enum.GetName returns null for a value with no named member, such as an out-of-range
			// cast integer, so that value is treated as untagged.
			string name = Enum.GetName(type, value);
			if (name == null)
			{
				return null;
			}
			// Yields null when the field carries no VariableAttribute; AllowMultiple is false, so
			// at most one can be present.
			return type.GetField(name).GetCustomAttributes(typeof(VariableAttribute), false).OfType<VariableAttribute>().FirstOrDefault();
		}
	}
}
