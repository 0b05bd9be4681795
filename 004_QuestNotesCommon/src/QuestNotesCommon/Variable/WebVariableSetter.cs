/*
 * Supplies a \web[url] variable whose value is the text downloaded from a URL. The URL is resolved
 * per event and fetched through the platform's web client.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Command;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuestNotesCommon.Variable
{
    /// <summary>
    /// URLから取得した文字列を変数に代入します。
    /// </summary>
    [Header("Web")]
    [Description("URLから取得した文字列を変数に代入します。")]
    public class WebVariableSetter : VariableSetterBase
    {
        /// <summary>
        /// 取得するURLを取得または設定します。
        /// </summary>
        [Header("URL")]
        [Description("文字列を取得するURLを指定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableProperty<string> Url { get; set; }

        public override VariableValueType ValueType
        {
            get { return VariableValueType.String; }
        }

        public WebVariableSetter()
        {
            // An empty URL makes a lookup log an error and yield "" instead of downloading.
            Url = "";
        }

        public WebVariableSetter(string type = null, string argument = null, string index = null)
        {
            // Only the argument is used, as the URL; type and index are ignored.
            Url = argument;
        }

        public override string ToScript()
        {
            // The URL goes in the argument slot, matching the constructor that reads it back.
            return CreateString(null, Url, null);
        }

        public override string ToString()
        {
            return string.Format("[{1}] URL：{0}", Url, Name);
        }

        public override IEnumerable<string> GetExpression()
        {
            yield return "\\" + VariableName + "[{0}]";
            yield return "URL";
        }

        public override string VariableName
        {
            get { return "web"; }
        }

        public override string GetValue(EventInvoker eventInvoker)
        {
            // Blocks the calling thread until the download task finishes.
            return GetValueAsync(eventInvoker).Result;
        }

        public override Task<string> GetValueAsync(EventInvoker eventInvoker)
        {
            // Resolved against the given invoker on each call.
            var url = Url.GetActualValue(eventInvoker);
            if (string.IsNullOrEmpty(url))
            {
                MasterUtility.AddLog("URLが指定されていません。", CommandLogType.Error);
                // Returns a completed task, so callers can await both paths the same way.
                return TaskUtility.AsTask("");
            }
            // A null download result is turned into an empty string.
            return DependencyUtility.Current.CreateWebClient().DownloadTaskAsync(url).ContinueWithHandled(p => p.Result ?? "");
        }
    }
}
