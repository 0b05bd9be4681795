/*
 * Holds the property name and message of one failed validation, and ToString formats them as a
 * one-line summary.
 */
using System;

namespace QuestNotesCommon.Attribute.Validation
{
	public class ValidationResult
	{
		public string PropertyName { get; set; }

		public string Message { get; set; }

		public override string ToString()
		{
			return string.Format("{0} is invalid by {1}", this.PropertyName, this.Message);
		}
	}
}
