/*
 * Declares an empty marker attribute; only its presence can carry meaning.
 */
using System;

namespace QuestNotesCommon.Attribute
{
	public class CallbackMemberAttribute : System.Attribute
	{
	}
}
