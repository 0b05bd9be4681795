/*
 * Links a class or enum field to a single TutorialType. Only one is allowed per target, and
 * subclasses inherit it.
 */
using QuestNotesCommon.Enums;
using System;

namespace QuestNotesCommon.Attribute
{
	/// <summary>
	/// クラスや列挙値に対応するチュートリアルを表す属性
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class TutorialAttribute : System.Attribute
	{
		public TutorialType Tutorial { get; set; }

		public TutorialAttribute(TutorialType tutorial)
		{
			this.Tutorial = tutorial;
		}
	}
}
