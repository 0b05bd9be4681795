/*
 * Trigger that reads a collection variable for the invoker and tests it. Type chooses what is
 * examined: membership, element count, the average, maximum or minimum of the entries parsed as
 * integers, the position of Value, or the entry at Index. Except for membership, a derived text is
 * compared by Operator. For position, the configured Index is compared with the found position;
 * for every other type, the result is compared with the resolved Value.
 */
namespace QuestNotesCommon.Trigger
{
    using System;
    using System.Linq;

    using QuestNotesCommon.Attribute;
    using QuestNotesCommon.Attribute.Validation;
    using QuestNotesCommon.Enums;
    using QuestNotesCommon.Model.Variable;

    /// <summary>
    /// 配列変数トリガークラス。
    /// </summary>
    [Header("配列変数")]
    [Description("配列変数を利用して判定します。")]
    public class VariableCollectionTrigger : TriggerBase
    {
        /// <summary>
        /// 演算子を取得、設定します。
        /// </summary>
        [Header("論理式")]
        [Description("判定方法を選択します。")]
        public ComparisonOperator Operator { get; set; }

        /// <summary>
        /// 値を取得、設定します。
        /// </summary>
        [Header("値")]
        [CommandControlMember(CommandControlMemberType.None)]
        [Description("判定する値を設定します。")]
        public VariableProperty<string> Value { get; set; }

        /// <summary>
        /// 添え字を取得、設定します。
        /// </summary>
        [Header("位置")]
        [Description("配列変数の参照位置を設定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<int> Index { get; set; }

        /// <summary>
        /// 変数IDを取得、設定します。
        /// </summary>
        [Required]
        [Header("変数ID")]
        [Description("利用する変数を指定します。")]
        [CommandControlMember(CommandControlMemberType.Variable)]
        public ReadVariableId VariableId { get; set; }

        /// <summary>
        /// 判定タイプを取得、設定します。
        /// </summary>
        [Header("タイプ")]
        [Description("判定の方法を指定します。")]
        public VariableCollectionTriggerType Type { get; set; }

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        public VariableCollectionTrigger()
        {
            // By default the trigger compares the first entry (index 0) with an empty value for
            // equality.
            this.VariableId = string.Empty;
            this.Value = string.Empty;
            this.Index = 0;
            this.Operator = ComparisonOperator.Equal;
            this.Type = VariableCollectionTriggerType.Value;
        }

        /// <summary>
        /// 文字列を数値化します。失敗した場合はデフォルト値を返します。
        /// </summary>
        /// <param name="value">数値化する文字列</param>
        /// <returns>数値化した結果</returns>
        private int ParseIntOrDefault(string value)
        {
            // Entries that do not parse count as 0. For example, for ["3", "x"] Max is 3 and
            // Average is 1.5.
            int result = 0;
            int.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// 判定を行います。
        /// </summary>
        /// <param name="context">トリガーコンテキスト</param>
        /// <returns>判定結果</returns>
        protected override bool IsTriggeredActual(TriggerContext context)
        {
            // A missing collection variable makes every type false before any other value is
            // resolved.
            var collection = this.VariableId.GetCollectionVariableValue(context.Invoker);
            if (collection == null)
            {
                return false;
            }

            int actualIndex = this.Index.GetActualValue(context.Invoker);
            string compareValue = string.Empty;
            string actualValue = this.Value.GetActualValue(context.Invoker);

            if (this.Type == VariableCollectionTriggerType.Contains)
            {
                // Contains ignores Operator and Index and tests only whether the resolved Value is
                // in the collection.
                return collection.Contains(actualValue);
            }

            // Average, Max and Min need at least one entry. On an empty collection compareValue
            // stays the empty string and is still passed to the operator at the end.
            if (this.Type == VariableCollectionTriggerType.Average && collection.Count > 0)
            {
                // Average yields a double, so ["1", "2"] gives 1.5 and the comparison works on
                // that text.
                compareValue = collection.Average(p => this.ParseIntOrDefault(p)).ToString();
            }
            else if (this.Type == VariableCollectionTriggerType.Count)
            {
                compareValue = collection.Count.ToString();
            }
            else if (this.Type == VariableCollectionTriggerType.IndexOf)
            {
                // IndexOf gives -1 when Value is absent. The operator then gets the configured
                // Index as its first operand and the found position as its second. Example:
                // collection [a, b], Value b, Index 1 and Equal compare "1" with "1".
                compareValue = collection.IndexOf(actualValue).ToString();
                return this.Operator.IsMatch(actualIndex.ToString(), compareValue);
            }
            else if (this.Type == VariableCollectionTriggerType.Max && collection.Count > 0)
            {
                compareValue = collection.Max(p => this.ParseIntOrDefault(p)).ToString();
            }
            else if (this.Type == VariableCollectionTriggerType.Min && collection.Count > 0)
            {
                compareValue = collection.Min(p => this.ParseIntOrDefault(p)).ToString();
            }
            else if (this.Type == VariableCollectionTriggerType.Value && actualIndex >= 0 && collection.Count > actualIndex)
            {
                // This is reached only for an index from 0 to Count-1; an index out of range
                // leaves compareValue empty instead of throwing.
                compareValue = collection[actualIndex];
            }

            // Every number reaches the operator as a string, and ComparisonOperator.IsMatch
            // decides how the two texts compare.
            return this.Operator.IsMatch(compareValue, actualValue);
        }

        /// <summary>
        /// 編集可能なタイミングを取得します。
        /// </summary>
        public override EditableTimingType EditableTimingType
        {
            get
            {
                return EditableTimingType.All | EditableTimingType.NotNest;
            }
        }

        /// <summary>
        /// 文字列表現を返します。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            string text;
            // Value, Contains and IndexOf have their own wording, while Count, Average, Max and
            // Min share the last format built from the type's text.
            if (this.Type == VariableCollectionTriggerType.Value)
            {
                text = this.Operator.GetText("conjunction");
                return string.Format("配列変数{0}の{1}番目が{2}{3}場合", this.VariableId, this.Index, this.Value, this.GetConnectString(text));
            }

            if (this.Type == VariableCollectionTriggerType.Contains)
            {
                return string.Format("配列変数{0}が{1}を{2}場合", this.VariableId, this.Value, this.GetConnectString("含む"));
            }
            else if (this.Type == VariableCollectionTriggerType.IndexOf)
            {
                return string.Format("配列変数{0}の{1}の位置が{2}番目{3}場合", this.VariableId, this.Value, this.Index, this.GetConnectString("の"));
            }

            text = this.Operator.GetText("conjunction");
            return string.Format("配列変数{0}の{1}が{2}{3}場合", this.VariableId, this.Type.GetText(), this.Value, this.GetConnectString(text));
        }
    }
}
