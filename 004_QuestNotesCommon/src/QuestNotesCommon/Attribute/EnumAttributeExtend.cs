/*
 * Extension methods that let any enum value read its Label text or its Variable value type, by
 * delegating to the static helpers on those attribute classes.
 */
using System;

namespace QuestNotesCommon.Attribute
{
	/// <summary>
	/// 列挙値に付けられた属性を読む拡張メソッド
	/// </summary>
	public static class EnumAttributeExtend
	{
		/// <summary>
		/// 列挙値のLabel属性のうち、種類がtypeのものの文字列を取得します。typeがnullの場合は種類のない既定の文字列です。
		/// </summary>
		public static string GetText(this Enum value, string type = null)
		{
			return LabelAttribute.GetText<Enum>(value, type);
		}

		/// <summary>
		/// 列挙値のVariable属性が表す値の種類を取得します。
		/// </summary>
		public static VariableValueType GetValueType(this Enum value)
		{
			return VariableAttribute.GetValueType(value);
		}
	}
}
