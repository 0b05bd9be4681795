/*
 * Supplies script variables, written \environment.type, that expose facts about the running
 * session. These cover the character, invoking character, board, scenario, owner, round, honor and
 * client device. GetValue reads shared state from UserDataManager at the time of each call.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using System;
using System.Collections.Generic;

namespace QuestNotesCommon.Variable
{
    /// <summary>
    /// 実行環境の情報を変数に代入します。
    /// </summary>
    [Header("環境")]
    [Description("実行環境の情報を変数に代入します。")]
    public class EnvironmentVariableSetter : VariableSetterBase
    {
        /// <summary>
        /// 代入する情報の種類を取得または設定します。
        /// </summary>
        [Header("タイプ")]
        [Description("代入する情報の種類を指定します。")]
        public EnvironmentVariableType Type { get; set; }

        public override VariableValueType ValueType
        {
            get { return VariableAttribute.GetValueType(Type); }
        }

        public EnvironmentVariableSetter()
        {
            // OwnCharacterId is the type used when nothing is parsed.
            Type = EnvironmentVariableType.OwnCharacterId;
        }

        public EnvironmentVariableSetter(string type = null, string argument = null, string index = null)
        {
            // Parses the type name, ignoring case; argument and index are ignored. A null or
            // unknown name throws.
            Type = (EnvironmentVariableType)Enum.Parse(typeof(EnvironmentVariableType), type, true);
        }

        public override string ToScript()
        {
            return CreateString(Type.ToString(), null, null);
        }

        public override string ToString()
        {
            return string.Format("[{1}] タイプ：{0}", LabelAttribute.GetText(Type), Name);
        }

        public override IEnumerable<string> GetExpression()
        {
            yield return "\\" + VariableName + ".{0}";
            yield return "タイプID";
        }

        public override string VariableName
        {
            get { return "environment"; }
        }

        public override string GetValue(EventInvoker eventInvoker)
        {
            // Read once so every case sees the same character. It may be null, and each case that
            // uses it guards against that.
            var character = UserDataManager.Character;
            switch (Type)
            {
                case EnvironmentVariableType.OwnCharacterId:
                    // ID cases fall back to an empty string, and numeric cases fall back to "0".
                    return character != null ? character.Id : "";
                case EnvironmentVariableType.InvokerCharacterId:
                    return eventInvoker != null ? eventInvoker.InvokerCharacterId : "";
                case EnvironmentVariableType.BoardId:
                    return character != null && character.Board != null ? character.Board.GetOriginalId() : "";
                case EnvironmentVariableType.ScenarioId:
                    return UserDataManager.ScenarioData != null ? UserDataManager.ScenarioData.Id : "";
                case EnvironmentVariableType.OwnerId:
                    // Returned as is, with no fallback of its own.
                    return UserDataManager.UserId;
                case EnvironmentVariableType.Round:
                    // Round reads "0" outside an active scene, even when a board is present.
                    if (!UserDataManager.IsActiveScene || character == null || character.Board == null)
                    {
                        return "0";
                    }
                    return character.Board.Round.ToString();
                case EnvironmentVariableType.Honor:
                    return UserDataManager.User != null ? UserDataManager.User.Honor.ToString() : "0";
                case EnvironmentVariableType.Client:
                    // Resolved through the platform dependency's device type, so the value depends
                    // on where the code runs.
                    return DependencyUtility.Current.GetDeviceType().GetDeviceId();
            }
            // Types without a case yield null.
            return null;
        }
    }
}
