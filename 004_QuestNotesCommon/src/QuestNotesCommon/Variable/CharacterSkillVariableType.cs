/*
 * Properties a variable can read from a character's skill, each with a label, a description and
 * the value type it yields. Costs and modifiers such as AP, SP, Hit, HitDice, Range and Speed are
 * numbers, the flags IsRangeFix and IsLocal are booleans, and names, IDs and URLs are strings.
 * Wait and Delay are also marked Browsable(false).
 */
using System;
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Variable
{
    public enum CharacterSkillVariableType
    {
        /// <summary>
        /// Values follow declaration order from 0, since none is set explicitly, so moving or
        /// inserting a member renumbers every member after it.
        /// </summary>
        [Label("AP")]
        [Description("消費APを指定します。")]
        [Variable(VariableValueType.Number)]
        AP,
        [Label("作者")]
        [Description("作者名を指定します。")]
        [Variable(VariableValueType.String)]
        Creator,
        [Label("説明")]
        [Description("説明文を指定します。")]
        [Variable(VariableValueType.String)]
        Description,
        [Label("HIT")]
        [Description("命中補正を指定します。")]
        [Variable(VariableValueType.Number)]
        Hit,
        [Label("HITダイス")]
        [Description("命中補正のダイス補正を指定します。")]
        [Variable(VariableValueType.Number)]
        HitDice,
        [Label("ID")]
        [Description("スキルのIDを指定します。")]
        [Variable(VariableValueType.String)]
        Id,

        [Label("イラストレーター")]
        [Description("イラストレーター名を指定します。")]
        [Variable(VariableValueType.String)]
        Illustrator,
        [Label("イラスト")]
        [Description("イラストのURLを指定します。")]
        [Variable(VariableValueType.String)]
        Image,
         
        [Label("固定RANGE")]
        [Description("固定Rangeかを指定します。")]
        [Variable(VariableValueType.Boolean)]
        IsRangeFix,
        [Label("レベル")]
        [Description("レベルを指定します。")]
        [Variable(VariableValueType.String)]
        Level,
        [Label("RANGE")]
        [Description("有効範囲を指定します。")]
        [Variable(VariableValueType.Number)]
        Range,
        [Label("名前")]
        [Description("スキル名を指定します。")]
        [Variable(VariableValueType.String)]
        Name,

        [Label("SP")]
        [Description("消費SPを指定します。")]
        [Variable(VariableValueType.Number)]
        SP,

        [Label("スピード")]
        [Description("スピード値を指定します。")]
        [Variable(VariableValueType.Number)]
        Speed,
        [Label("アイコン")]
        [Description("アイコンのURLを指定します。")]
        [Variable(VariableValueType.String)]
        ThumbnailUri,
        /// <summary>
        /// Wait and Delay are the only members here marked Browsable(false); they keep a label and
        /// a value type like the others while being flagged as not browsable.
        /// </summary>
        [Label("ウェイト")]
        [Description("ウェイト値を指定します。")]
        [Browsable(false)]
        [Variable(VariableValueType.Number)]
        Wait,
        [Label("ディレイ")]
        [Description("ディレイ値を指定します。")]
        [Browsable(false)]
        [Variable(VariableValueType.Number)]
        Delay,

        [Label("必要クラス")]
        [Description("必要クラスを指定します。")]
        [Variable(VariableValueType.String)]
        RequireClass,

        [Label("ローカル")]
        [Description("ローカルデータかを指定します。")]
        [Variable(VariableValueType.Boolean)]
        IsLocal,
        /// <summary>
        /// BaseId is declared last here, so it has the highest value, unlike the item enum, where
        /// BaseId comes first with value 0.
        /// </summary>
        [Label("ベースID")]
        [Description("スキルのベースIDを指定します。")]
        [Variable(VariableValueType.String)]
        BaseId,
     }
}
