/*
 * Supplies script variables, written \board.type, that read properties of the current character's
 * board. Type picks which property is read and also decides the reported value type.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Command;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;

namespace QuestNotesCommon.Variable
{
    /// <summary>
    /// 現在のボードの情報を変数に代入します。
    /// </summary>
    [Header("ボード")]
    [Description("現在のボードの情報を変数に代入します。")]
    public class BoardVariableSetter : VariableSetterBase
    {
        /// <summary>
        /// 代入する情報の種類を取得または設定します。
        /// </summary>
        [Header("タイプ")]
        [Description("代入する情報の種類を指定します。")]
        public BoardVariableType Type { get; set; }

        /// <summary>
        /// Follows Type through VariableAttribute.GetValueType, so it changes whenever Type does.
        /// </summary>
        public override VariableValueType ValueType
        {
            get { return VariableAttribute.GetValueType(Type); }
        }

        public BoardVariableSetter()
        {
            // Name is the type used when nothing is parsed.
            Type = BoardVariableType.Name;
        }

        public BoardVariableSetter(string type = null, string argument = null, string index = null)
        {
            // Parses only the type name, ignoring case; argument and index are ignored. A null
            // type throws ArgumentNullException, and an unknown name throws ArgumentException.
            Type = (BoardVariableType)Enum.Parse(typeof(BoardVariableType), type, true);
        }

        public override string ToScript()
        {
            // Only the type slot is filled; the argument and index slots stay null.
            return CreateString(Type.ToString(), null, null);
        }

        public override string ToString()
        {
            // Placeholder {1} puts Name first, so the text reads "[name] タイプ：label".
            return string.Format("[{1}] タイプ：{0}", LabelAttribute.GetText(Type), Name);
        }

        public override IEnumerable<string> GetExpression()
        {
            // The first item is a pattern with one placeholder, here \board.{0}. The second item
            // labels what fills that placeholder.
            yield return "\\" + VariableName + ".{0}";
            yield return "タイプID";
        }

        public override string VariableName
        {
            get { return "board"; }
        }

        public override string GetValue(EventInvoker eventInvoker)
        {
            var character = UserDataManager.Character;
            var board = character != null ? character.Board : null;
            if (board == null)
            {
                // A missing character or board is reported to the master log and yields an empty
                // string.
                MasterUtility.AddLog("ボードが見つかりません。", CommandLogType.Error);
                return "";
            }

            switch (Type)
            {
                case BoardVariableType.Sound:
                    return board.Sound;
                case BoardVariableType.ActiveSound:
                    return board.ActiveSound;
                case BoardVariableType.Background:
                    return board.Image;
                case BoardVariableType.Name:
                    return board.Name;
                case BoardVariableType.Id:
                    return board.GetOriginalId();
                case BoardVariableType.SizeX:
                    // Sizes come from UserDataManager.BoardData rather than the board object, and
                    // fall back to "0" when it is missing.
                    return UserDataManager.BoardData != null ? UserDataManager.BoardData.Size.X.ToString() : "0";
                case BoardVariableType.SizeY:
                    return UserDataManager.BoardData != null ? UserDataManager.BoardData.Size.Y.ToString() : "0";
            }
            // A type without a case yields null, unlike the empty string returned for a missing
            // board.
            return null;
        }
    }
}
