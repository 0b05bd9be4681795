/*
 * Exposes selected properties of any object to an editor through reflection. Load scans the
 * object's public properties and yields one EditableProperty for each property that carries both a
 * HeaderAttribute and a DescriptionAttribute, copying over the command, required and optional
 * markers. Each result keeps the source object and its PropertyInfo. GetValue and SetValue then
 * read and write through that pair, unwrapping VariableId and VariablePropertyBase holders to
 * their string Value and converting typed text to the property's type.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PhoneGapSharpCore.Extend;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Model.Variable;

#endregion

namespace QuestNotesCommon.Model.Editor
{
    /// <summary>
    /// エディト可能なプロパティ
    /// </summary>
    public class EditableProperty
    {
        /// <summary>
        /// 入力必須かどうか
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// オプションかどうか
        /// </summary>
        public bool IsOption { get; set; }

        /// <summary>
        /// 名前を取得または設定します。
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// 説明を取得または設定します。
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// クラスを取得または設定します。
        /// </summary>
        public Type Type { get; set; }

        /// <summary>
        /// ChoiceTypeを取得または設定します。
        /// </summary>
        public string ChoiceType { get; set; }

        /// <summary>
        /// Set only when the property has a CommandControlMemberAttribute, otherwise null.
        /// </summary>
        public CommandControlMemberType? CommandControlMemberType { get; set; }

        public PropertyInfo PropertyInfo { get; set; }

        /// <summary>
        /// The object whose property is edited; PropertyInfo is always read and written against it.
        /// </summary>
        public object Source { get; set; }

        /// <summary>
        /// Reads the current value first to decide how to store. Wrapper holders get the text of
        /// value in their Value, and the property itself is not reassigned. Text entered for a
        /// non-null, non-string IConvertible value is converted to the property type, so "12" for
        /// an int property becomes 12. Text for a non-convertible value, or text that fails
        /// conversion, is dropped without change.
        /// </summary>
        public void SetValue(object value)
        {
            var current = PropertyInfo.GetValue(Source);
            if (current is VariableId)
            {
                (current as VariableId).Value = value.ToString();
                return;
            }
            if (current is VariablePropertyBase)
            {
                (current as VariablePropertyBase).Value = value.ToString();
                return;
            }
            // When the current value is null, the check fails and the string goes to
            // PropertyInfo.SetValue unconverted.
            if (value is string && current != null && !(current is string))
            {
                // 入力された文字列は、数値などの変換できる型にだけ反映する
                if (!(current is IConvertible))
                {
                    return;
                }
                // Nullable.GetUnderlyingType returns null for non-nullable types, so Type is used
                // as is; for int? it yields int, which Convert.ChangeType can target.
                var target = Nullable.GetUnderlyingType(Type) ?? Type;
                try
                {
                    value = Convert.ChangeType(value, target);
                }
                catch (Exception)
                {
                    // 変換できない入力は反映しない
                    return;
                }
            }
            PropertyInfo.SetValue(Source, value);
        }

        /// <summary>
        /// Wrapper holders are reported as their string Value, with null turned into an empty
        /// string, so an editor sees plain text; other values are returned as stored.
        /// </summary>
        public object GetValue()
        {
            var current = PropertyInfo.GetValue(Source);
            if (current is VariableId)
            {
                return (current as VariableId).Value ?? "";
            }
            if (current is VariablePropertyBase)
            {
                return (current as VariablePropertyBase).Value ?? "";
            }
            return current;
        }

        /// <summary>
        /// Iterator method, so reflection only runs as the caller enumerates. Properties missing
        /// either the header or the description attribute are skipped, and only the first attribute
        /// of each kind is used.
        /// </summary>
        public static IEnumerable<EditableProperty> Load(object obje)
        {
            var properties = obje.GetType().GetProperties();
            foreach (var property in properties)
            {
                var attributes = property.GetCustomAttributes(true);

                var name = attributes.OfType<HeaderAttribute>().FirstOrDefault();
                var desc = attributes.OfType<DescriptionAttribute>().FirstOrDefault();

                var command = attributes.OfType<CommandControlMemberAttribute>().FirstOrDefault();

                var required = attributes.OfType<RequiredAttribute>().FirstOrDefault();
                var optional = attributes.OfType<OptionalAttribute>().FirstOrDefault();

                var type = property.PropertyType;
                if (name != null && desc != null)
                {
                    var result = new EditableProperty();
                    result.Source = obje;
                    result.PropertyInfo = property;
                    result.Header = name.Text;
                    result.Description = desc.Text;
                    result.Type = type;
                    if (command != null)
                    {
                        result.CommandControlMemberType = command.Type;
                    }
                    if (required != null)
                    {
                        result.IsRequired = true;
                    }
                    if (optional != null)
                    {
                        result.IsOption = true;
                    }
                    yield return result;
                }
            }
        }
    }
}
