/*
 * Base for chat script commands. Subclasses supply Invoke and ToString, and they override
 * IsOnlyMainChat, IsPublicRestricted and CanUse where they differ from these defaults. They may
 * also split arguments with SplitArgumentText.
 */
using System;
using System.Collections.Generic;
using QuestNotesCommon.Message;

namespace QuestNotesCommon.Command.ScriptCommand
{
    public abstract class ScriptCommandBase : IScriptCommand
    {
        public ScriptCommandBase()
        {
        }

        /// <summary>
        /// The CommandBase argument is accepted but not stored.
        /// </summary>
        public ScriptCommandBase(CommandBase commandBase)
        {
            
        }

        public abstract void Invoke(string text, BroadcastType type, string to = null);

        public virtual bool IsOnlyMainChat
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsPublicRestricted
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// By default a command is allowed on every broadcast type.
        /// </summary>
        public virtual bool CanUse(BroadcastType type)
        {
            return true;
        }

        /// <summary>
        /// カンマで区切られた文字列を、「"」で囲まれたカンマを有効にして区切る
        /// </summary>
        protected IEnumerable<String> SplitArgumentText(string text)
        {
            string[] array = text.Split(',');
            List<string> resultArray = new List<string>();

            bool isQuoted = false;
            string quotedText = "";

            // Pieces are rejoined while inside quotes. For example, a,"b,c",d splits into a | "b |
            // c" | d and comes out as a, "b,c", d, with the quotes kept.
            foreach (string str in array)
            {
                if (isQuoted)
                {
                    if (str.EndsWith("\""))
                    {
                        isQuoted = false;
                        resultArray.Add(quotedText + str);
                    }
                    else
                    {
                        quotedText += str + ",";
                    }
                }
                else
                {
                    // A piece that both starts and ends with a quote, such as "x", is kept as it
                    // is. If a quote is never closed, the gathered pieces are not added to the
                    // result.
                    if (str.StartsWith("\"") && !str.EndsWith("\""))
                    {
                        isQuoted = true;
                        quotedText = str + ",";
                    }
                    else
                    {
                        resultArray.Add(str);
                    }
                }
            }

            return resultArray;
        }
    }
}
