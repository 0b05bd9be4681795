/*
 * Reflects over an object's public instance properties, runs every ValidationAttribute found on
 * each, and collects one result per failed attribute; a null object or one with no failures yields
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuestNotesCommon.Attribute.Validation
{
	/// <summary>
	/// 検証属性によってオブジェクトのプロパティを検証します。
	/// </summary>
	public static class Validator
	{
		/// <summary>
		/// オブジェクトのプロパティのうち、検証属性に反するものの結果を返します。すべて正しい場合は空です。
		/// </summary>
		public static IEnumerable<ValidationResult> Validate(object value)
		{
			List<ValidationResult> results = new List<ValidationResult>();
			if (value == null)
			{
				return results;
			}
			foreach (PropertyInfo property in value.GetType().GetProperties())
			{
				ValidationAttribute[] attributes = property.GetCustomAttributes(typeof(ValidationAttribute), true).OfType<ValidationAttribute>().ToArray();
				// Indexed properties are skipped because reading them with a null index list would
				// fail.
				if (attributes.Length == 0 || property.GetIndexParameters().Length > 0)
				{
					continue;
				}
				// The value is read once and shared by all of the property's attributes, and the
				// owning object is passed as the source.
				object propertyValue = property.GetValue(value, null);
				foreach (ValidationAttribute attribute in attributes)
				{
					if (!attribute.IsValid(propertyValue, value))
					{
						results.Add(new ValidationResult
						{
							PropertyName = property.Name,
							Message = attribute.GetMessage(property.Name)
						});
					}
				}
			}
			return results;
		}
	}
}
