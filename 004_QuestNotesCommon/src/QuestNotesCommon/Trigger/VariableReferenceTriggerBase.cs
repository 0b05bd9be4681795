/*
 * Base for triggers that compare a value read through a variable setter with a configured Value.
 * The setter of type T is created in the constructor and is also exposed through
 * IVariableRefencenTrigger as a VariableSetterBase. Evaluation either returns the setter's Boolean
 * directly or compares its text value with the resolved Value using Operator. CreateString turns
 * the setter type and value into a description, and subclasses can override it.
 */
namespace QuestNotesCommon.Trigger
{
    using System;

    using QuestNotesCommon.Attribute;
    using QuestNotesCommon.Enums;
    using QuestNotesCommon.Interface;
    using QuestNotesCommon.Manager;
    using QuestNotesCommon.Model.Entity;
    using QuestNotesCommon.Model.Variable;
    using QuestNotesCommon.Utility;
    using QuestNotesCommon.Variable;

    /// <summary>
    /// 変数参照トリガー基底クラス。
    /// </summary>
    /// <typeparam name="T">参照先変数セッタ</typeparam>
    public abstract class VariableReferenceTriggerBase<T> : TriggerBase, IVariableRefencenTrigger
        where T : VariableSetterBase, new()
    {
        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        public VariableReferenceTriggerBase()
        {
            // The new() constraint allows new T(), so Reference starts out non-null.
            this.Reference = new T();
            this.Value = string.Empty;
        }

        /// <summary>
        /// 編集可能なタイミングを取得します。
        /// </summary>
        public override EditableTimingType EditableTimingType
        {
            get
            {
                // Limited to command timing and not nestable; subclasses can override this.
                return EditableTimingType.Command | EditableTimingType.NotNest;
            }
        }

        /// <summary>
        /// 参照先変数セッタを取得、設定します。
        /// </summary>
        [Header("タイプ")]
        [Description("代入するプロパティの種類を指定します。")]
        public T Reference { get; set; }

        /// <summary>
        /// 参照先変数セッタを取得、設定します。
        /// </summary>
        VariableSetterBase IVariableRefencenTrigger.Reference
        {
            get
            {
                return this.Reference;
            }

            set
            {
                // The as cast stores null when a setter of another type is assigned through the
                // interface.
                this.Reference = value as T;
            }
        }

        /// <summary>
        /// 判定値を取得、設定します。
        /// </summary>
        [Header("値")]
        [Description("判定に使用する値を指定します。")]
        public VariableProperty<string> Value { get; set; }

        /// <summary>
        /// 演算子を取得、設定します。
        /// </summary>
        [Header("演算子")]
        [Description("演算子を選択します。")]
        public ComparisonOperator Operator { get; set; }

        /// <summary>
        /// 判定を行います。
        /// </summary>
        /// <param name="context">判定時のコンテキスト</param>
        /// <returns>判定結果</returns>
        protected override bool IsTriggeredActual(TriggerContext context)
        {
            if (this.Reference.ValueType == VariableValueType.Boolean)
            {
                // For Boolean-valued references, Value and Operator are ignored and the setter's
                // Boolean is the result.
                return this.Reference.GetValueAsBoolean(context.Invoker);
            }

            string referenceValue = this.Reference.GetValue(context.Invoker);
            string value = this.Value.GetActualValue(context.Invoker);
            // The reference value is the left operand and the resolved configured Value is the
            // right.
            return this.Operator.IsMatch(referenceValue, value);
        }

        /// <summary>
        /// 文字列を作成します。
        /// </summary>
        /// <param name="header">表現タイプ</param>
        /// <param name="type">形式タイプ</param>
        /// <returns>文字列</returns>
        protected virtual string CreateString(string header, System.Enum type)
        {
            var enumName = type.GetText();
            // The value type, and for enums the enum type, come from VariableAttribute metadata on
            // the enum member passed in.
            var valueType = VariableAttribute.GetValueType(type);
            if (valueType == VariableValueType.Boolean)
            {
                return string.Format("{0}が{1}{2}場合", header, enumName, this.GetConnectString("の"));
            }

            if (valueType == VariableValueType.Enum)
            {
                var valueEnumType = VariableAttribute.GetValueEnumType(type);
                // For enum-valued references, the stored Value text is converted to that enum type
                // so its display text is shown instead of the raw value.
                var enumText = this.Value.Value.ToEnum(valueEnumType).GetText();
                var operatorText = this.Operator.GetText("conjunction");
                return string.Format("{0}の{1}が{2}{3}場合", header, enumName, enumText, this.GetConnectString(operatorText));
            }

            string operatorText2 = this.Operator.GetText("conjunction");
            // Other types show Value as configured, joined by the operator's conjunction text.
            return string.Format("{0}の{1}が{2}{3}場合", header, enumName, this.Value, this.GetConnectString(operatorText2));
        }
    }
}
