/*
 * Cuts message text into chunks and hands them out one at a time, optionally echoing each one to
 * the log view.
 */
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuestNotesCommon.Command
{
    public class MessageSplitter
    {
        public MessageSplitter(string text)
        {
            _text = text;
            // The separators are literal text, not control characters: a backslash and r followed
            // by a real newline, or a backslash and r alone, so each such sequence ends a chunk.
            SplitedContent = _text.Split(new string[] { "\\r\n", @"\r" }, StringSplitOptions.None).ToList();
        }

        public List<string> SplitedContent { get; set; }

        private string _text;

        private int _currentIndex = 0;

        /// <summary>
        /// Returns null once every chunk has been taken; logging is skipped when there is no main
        /// view or log view.
        /// </summary>
        public string GetNextChunk(bool isWriteLog)
        {
            if (SplitedContent != null && SplitedContent.Count > _currentIndex)
            {
                var text = SplitedContent[_currentIndex];
                _currentIndex++;
                if (isWriteLog && UserDataManager.MainView != null && UserDataManager.MainView.LogView != null)
                {
                    UserDataManager.MainView.LogView.AddMessage(text);
                }
                return text;
            }
            return null;
        }
    }
}
