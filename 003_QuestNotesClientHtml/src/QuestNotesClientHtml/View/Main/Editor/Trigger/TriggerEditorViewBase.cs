/*
 * Narrows EditorViewBase to trigger types that also implement ISerializedCloneable, and adds no
 * members.
 */
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Editor.Trigger
{
	public abstract class TriggerEditorViewBase<T> : EditorViewBase<T> where T:TriggerBase, ISerializedCloneable
	{
	}
}
