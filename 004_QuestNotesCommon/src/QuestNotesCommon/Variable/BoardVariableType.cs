/*
 * Board properties a variable can read, each tagged with a label, a description and the value type
 * it yields: strings for the sound URLs, background, name and ID, and numbers for the two sizes.
 */
using System;
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Variable
{
    public enum BoardVariableType
    {
        /// <summary>
        /// No member has an explicit number, so declaration order fixes each value; if these values
        /// are stored, new members belong at the end.
        /// </summary>
        [Label("BGMのURL")]
        [Variable(VariableValueType.String)]
        [Description("ボードのBGMとして再生される音楽ファイルのURLを返します。")]
        Sound,
        [Label("アクティブ時のBGMのURL")]
        [Variable(VariableValueType.String)]
        [Description("ボードのアクティブシーン時のBGMとして再生される音楽ファイルのURLを返します。")]
        ActiveSound,
        [Label("背景のURL")]
        [Variable(VariableValueType.String)]
        [Description("ボードの背景として表示している画像ファイルのURLを返します。")]
        Background,
        [Label("ボード名")]
        [Description("ボードの名称を返します。")]
        [Variable(VariableValueType.String)]
        Name,
        [Label("ボードID")]
        [Description("ボードのIDを返します。")]
        [Variable(VariableValueType.String)]
        Id,
        [Label("縦")]
        [Description("ボードの縦サイズを返します。")]
        [Variable(VariableValueType.Number)]
        SizeX,
        [Label("横")]
        [Description("ボードの横サイズを返します。")]
        [Variable(VariableValueType.Number)]
        SizeY,
    }
}
