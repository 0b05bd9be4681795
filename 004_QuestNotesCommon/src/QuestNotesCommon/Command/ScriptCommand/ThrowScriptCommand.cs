/*
 * Chat command whose Invoke throws an InvalidOperationException to its caller, whatever its text,
 * broadcast type or target.
 */
using System;
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command.ScriptCommand
{
    [Description("エラーを送信する")]
    public class ThrowScriptCommand :ScriptCommandBase
    {
        public const string Command = "/throw";

        public override string ToString()
        {
            return Command;
        }

        public override void Invoke(string text, Message.BroadcastType type, string to = null)
        {
            throw new InvalidOperationException("Test Exception");
        }
    }
}
