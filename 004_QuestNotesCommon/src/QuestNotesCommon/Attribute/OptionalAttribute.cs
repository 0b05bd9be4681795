using System;

namespace QuestNotesCommon.Attribute
{
	/// <summary>
	/// 設定が任意のプロパティを表す属性
	/// </summary>
	public class OptionalAttribute : System.Attribute
	{
	}
}
