/*
 * Properties a variable can read from a character's item, each tagged with a label, a description
 * and the value type it yields: String, Number, Boolean or an enum. On ItemType and SizeType the
 * Variable attribute also names the enum type, taken from QuestNotesCommon.Enums, that the values
 * belong to. Especial is an alias of BaseId.
 */
using System;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Variable
{
    public enum CharacterItemVariableType
    {
        [Label("ベースID")]
        [Description("アイテムのベースIDを指定します。")]
        [Variable(VariableValueType.String)]
        BaseId,
        [Label("レベル")]
        [Description("レベルを指定します。")]
        [Variable(VariableValueType.Number)]
        Level,
        [Label("ID")]
        [Description("アイテムのIDを指定します。")]
        [Variable(VariableValueType.String)]
        Id,
        [Label("シリーズID")]
        [Description("アイテムのシリーズIDを指定します。")]
        [Variable(VariableValueType.String)]
        SeriesId,
        [Label("名前")]
        [Description("スキル名を指定します。")]
        [Variable(VariableValueType.String)]
        Name,
        [Label("作者")]
        [Description("作者名を指定します。")]
        [Variable(VariableValueType.String)]
        Creator,
        [Label("説明")]
        [Description("説明文を指定します。")]
        [Variable(VariableValueType.String)]
        Description,
        [Label("イラストレーター")]
        [Description("イラストレーター名を指定します。")]
        [Variable(VariableValueType.String)]
        Illustrator,
        [Label("イラスト")]
        [Description("イラストのURLを指定します。")]
        [Variable(VariableValueType.String)]
        Image,
        /// <summary>
        /// Enum-valued variables pass the enum type as the attribute's second argument, which the
        /// one-argument form on the other members leaves out.
        /// </summary>
        [Label("タイプ")]
        [Description("アイテムのタイプを指定します。")]
        [Variable(VariableValueType.Enum, typeof(ItemType))]
        ItemType,
        [Label("サイズ")]
        [Description("アイテムのサイズを指定します。")]
        [Variable(VariableValueType.Enum, typeof(SizeType))]
        SizeType,
        [Label("アイコン")]
        [Description("アイコンのURLを指定します。")]
        [Variable(VariableValueType.String)]
        ThumbnailUri,
        [Label("重量")]
        [Description("アイテムの重量を指定します。")]
        [Variable(VariableValueType.Number)]
        Weight,
        [Label("ローカル")]
        [Description("ローカルデータかを指定します。")]
        [Variable(VariableValueType.Boolean)]
        IsLocal,

        /// <summary>
        /// Shares BaseId's value 0, since BaseId is declared first; it carries no attributes of its
        /// own, so code that reads attributes by member name finds none on it.
        /// </summary>
        Especial = BaseId,
    }
}
