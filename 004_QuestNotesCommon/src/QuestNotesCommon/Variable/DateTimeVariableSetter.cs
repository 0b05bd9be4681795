/*
 * Reads the current local date and time, or the seconds elapsed since the recorded login, as a
 * decimal string for a script variable. Type is parsed from script text or set through the
 * attributed property, and it selects which value GetValue returns. ToScript writes that Type name
 * back out, and GetValueAsync wraps the same synchronous result in a task. Each call reads
 * DateTime.Now anew, so two reads can straddle a second or minute boundary.
 */
namespace QuestNotesCommon.Variable
{
    using Attribute;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Utility;
    using QuestNotesCommon.Model.Event;
    using QuestNotesCommon.Manager;

    /// <summary>
    /// 時間情報を変数に代入します。
    /// </summary>
    [Description("時間情報を変数に代入します。"), Header("時間")]
    public class DateTimeVariableSetter : VariableSetterBase
    {
        /// <summary>
        /// DateTimeVariableSetter クラスのインスタンスを初期化します。
        /// </summary>
        public DateTimeVariableSetter()
        {
        }

        /// <summary>
        /// 値のタイプを取得します。
        /// </summary>
        public override VariableValueType ValueType
        {
            get { return VariableAttribute.GetValueType(Type); }
        }

        /// <summary>
        /// DateTimeVariableSetter クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="type">タイプを指定します。</param>
        ///  <param name="argument">代入する情報の種類を指定します。</param>
        public DateTimeVariableSetter(string type = null,
            string argument = null, string index = null) : base()
        {
            // Parsing ignores case, and argument and index are accepted but unused. A null or
            // unrecognised type throws from Enum.Parse. A call to new with no arguments binds to
            // the parameterless constructor rather than this one, so Type then stays at the enum
            // default.
            Type = (DateTimeVariableType)Enum.Parse(typeof(DateTimeVariableType), type, true);
        }

        /// <summary>
        /// この変数を文字列型として出力します。
        /// </summary>
        public override string ToScript()
        {
            // Only the Type name is emitted, and the other two slots are passed as null.
            return CreateString(Type.ToString(), null, null);
        }

        /// <summary>
        /// ToString を上書きです。
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{1}]　タイプ:{0}",
                LabelAttribute.GetText(Type), Name);
        }

        /// <summary>
        /// 入力インターフェースのための式を取得します。
        /// </summary>
        public override IEnumerable<string> GetExpression()
        {
            // The first item is the input template, whose {0} placeholder takes a type ID; the
            // second is the label shown for that placeholder.
            yield return "\\" + VariableName + ".{0}";
            yield return "タイプID";
        }

        /// <summary>
        /// 代入する情報の種類を取得または設定します。
        /// </summary>
        [Description("代入する情報の種類を指定します。"), Header("タイプ")]
        public DateTimeVariableType Type { get; set; }

        /// <summary>
        /// 値を取得する関数を実行します。
        /// </summary>
        /// <param name="eventInvoker"></param>
        /// <returns></returns>
        public override string GetValue(EventInvoker eventInvoker)
        {
            if (Type == DateTimeVariableType.Day) return DateTime.Now.Day.ToString();
            // Sent as the enum's integer, so Sunday is 0 and Saturday is 6.
            if (Type == DateTimeVariableType.DayOfWeek) return ((int)DateTime.Now.DayOfWeek).ToString();

            // Truncates the elapsed time to whole seconds, so 90.7 seconds after login yields
            // "90". It reads DateLogin.Value, so it relies on a login time having been recorded.
            if (Type == DateTimeVariableType.FromLogin) return ((int)(DateTime.Now - UserDataManager.DateLogin.Value).TotalSeconds).ToString();
            if (Type == DateTimeVariableType.Hour) return DateTime.Now.Hour.ToString();
            if (Type == DateTimeVariableType.Millisecond) return DateTime.Now.Millisecond.ToString();
            if (Type == DateTimeVariableType.Minute) return DateTime.Now.Minute.ToString();
            if (Type == DateTimeVariableType.Month) return DateTime.Now.Month.ToString();
            if (Type == DateTimeVariableType.Second) return DateTime.Now.Second.ToString();
            if (Type == DateTimeVariableType.Year) return DateTime.Now.Year.ToString();
            // Any Type not matched above yields null rather than an empty string.
            return null;
        }

        /// <summary>
        /// 値を取得する関数を実行します
        /// </summary>
        /// <param name="eventInvoker"></param>
        /// <returns></returns>
        public override Task<string> GetValueAsync(EventInvoker eventInvoker)
        {
            return TaskUtility.AsTask<string>(GetValue(eventInvoker));
        }

        /// <summary>
        /// 参照の名称を取得します。
        /// </summary>
        public override string VariableName
        {
            get { return "datetime"; }
        }
    }
}
