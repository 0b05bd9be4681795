/*
 * Base for attributes that carry display text. GetText chooses whether to read the attribute from
 * an enum value's fields, from a named property, or from the value's class.
 */
using System;
using System.Linq;
using System.Reflection;

namespace QuestNotesCommon.Attribute
{
	/// <summary>
	/// 表示用の文字列を持つ属性の基底クラス
	/// </summary>
	public abstract class LocalizableAttribute : System.Attribute
	{
		/// <summary>
		/// 表示する文字列を取得または設定します。
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// 文字列の種類を取得または設定します。種類のない既定の文字列はnullです。
		/// </summary>
		public string Type { get; set; }

		/// <summary>
		/// 値に付けられたTAttrの文字列を取得します。
		/// 列挙値はそのフィールドの属性のうちTypeがtypeIdOrPropertyと一致するもの、
		/// それ以外はtypeIdOrPropertyがプロパティ名ならそのプロパティの属性、そうでなければクラスの属性を読みます。
		/// 見つからない場合はnullを返します。
		/// </summary>
		public static string GetText<TAttr, T>(T value, string typeIdOrProperty) where TAttr : LocalizableAttribute
		{
			if (value == null)
			{
				return null;
			}
			Type type = value.GetType();
			if (value is Enum)
			{
				// 別名のメンバー(同じ値)があるため、同じ値のフィールドすべての属性から探す
				object[] attributes = type.GetFields(BindingFlags.Public | BindingFlags.Static)
					.Where(p => object.Equals(p.GetValue(null), value))
					.SelectMany(p => p.GetCustomAttributes(typeof(TAttr), false))
					.ToArray();
				return FindText<TAttr>(attributes, typeIdOrProperty);
			}
			if (!string.IsNullOrEmpty(typeIdOrProperty))
			{
				PropertyInfo property = type.GetProperty(typeIdOrProperty);
				if (property != null)
				{
					// Property attributes are searched with inheritance, and only those without a
					// Type can match.
					return FindText<TAttr>(property.GetCustomAttributes(typeof(TAttr), true), null);
				}
			}
			// Here typeIdOrProperty serves as a type id on the class attributes, and inherited
			// ones are excluded.
			return FindText<TAttr>(type.GetCustomAttributes(typeof(TAttr), false), typeIdOrProperty);
		}

		private static string FindText<TAttr>(object[] attributes, string typeId) where TAttr : LocalizableAttribute
		{
			TAttr attribute = attributes.OfType<TAttr>().FirstOrDefault(p => IsSameType(p.Type, typeId));
			if (attribute == null)
			{
				return null;
			}
			return attribute.Text;
		}

		private static bool IsSameType(string type, string typeId)
		{
			// Example: a null or empty typeId matches an attribute with no Type, while typeId
			// "short" matches only Type "short", compared case-sensitively.
			if (string.IsNullOrEmpty(typeId))
			{
				return string.IsNullOrEmpty(type);
			}
			return type == typeId;
		}
	}
}
