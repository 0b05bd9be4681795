/*
 * Declares an empty marker attribute that holds no data of its own.
 */
using System;

namespace QuestNotesCommon.Attribute
{
	public class CollectionAttribute : System.Attribute
	{
	}
}
