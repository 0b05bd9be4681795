/*
 * Tags enum fields, types and other targets with one or more category texts, and answers category
 * queries. HasCategory looks for a matching text on an enum field or on an object's runtime type.
 * GetEnumsOf keeps those values of an enum whose category, read through the shared
 * LocalizableAttribute text lookup, equals the given name.
 */
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuestNotesCommon.Attribute
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	public class CategoryAttribute : LocalizableAttribute
	{
		public static bool HasCategory(object value, string text)
		{
			// Enum values carry their attributes on the named field, not on the enum type, so the
			// field must be looked up by name.
			if (value is Enum)
			{
				Type type = value.GetType();
				string name = Enum.GetName(type, value);
				return (from p in type.GetField(name).GetCustomAttributes(typeof(CategoryAttribute), false).OfType<CategoryAttribute>()
				select p).Any((CategoryAttribute p) => p.Text == text);
			}
			return (from p in value.GetType().GetCustomAttributes(typeof(CategoryAttribute), false).OfType<CategoryAttribute>()
			select p).Any((CategoryAttribute p) => p.Text == text);
		}

		public static IEnumerable<T> GetEnumsOf<T>(string category)
		{
			return from p in EnumUtility.GetValues<T>()
			where LocalizableAttribute.GetText<CategoryAttribute, T>(p, null) == category
			select p;
		}

		public CategoryAttribute(string text)
		{
			this.Text = text;
		}

		public static string GetText<T>(T value, string typeIdOrproperty = null)
		{
			return LocalizableAttribute.GetText<CategoryAttribute, T>(value, typeIdOrproperty);
		}
	}
}
