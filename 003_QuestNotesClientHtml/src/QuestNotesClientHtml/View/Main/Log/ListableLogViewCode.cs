/*
 * Gives log views three handlers that script code can call with a single string. Each handler
 * hands its string straight to FragmentParser.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Model;
using QuestNotesClientHtml.View.Main.Log;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Message;

namespace QuestNotesClientHtml.View.Main.Log
{
	public abstract class LogViewBase : HtmlControlBase
	{
        [ScriptCallable(typeof(ScriptCaller<LogViewBase, string>))]
        public void OnCardClicked(string id)
        {
            // A card click is routed into the same detail handler as a detail click, with the card
            // id as its value.
            FragmentParser.OnDetailClicked(id);
        }

        [ScriptCallable(typeof(ScriptCaller<LogViewBase, string>))]
        public void OnDetailClicked(string value)
        {
            FragmentParser.OnDetailClicked(value);
        }

        [ScriptCallable(typeof(ScriptCaller<LogViewBase, string>))]
        public void OnLinkClicked(string url)
        {
            FragmentParser.OnLinkClicked(url);
        }
	}
}
