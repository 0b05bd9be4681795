/*
 * Marks a property as pointing at a resource and records which ResourceType it expects.
 */
using QuestNotesCommon.Model.Service;
using System;

namespace QuestNotesCommon.Attribute
{
	/// <summary>
	/// リソース（画像・音声など）を指すプロパティを表す属性
	/// </summary>
	public class ResourceAttribute : System.Attribute
	{
		public ResourceType Type { get; set; }

		public ResourceAttribute(ResourceType type)
		{
			this.Type = type;
		}
	}
}
