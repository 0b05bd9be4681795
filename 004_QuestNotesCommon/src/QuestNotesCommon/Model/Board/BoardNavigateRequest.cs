/*
 * Parses a navigation string whose optional leading markers '@', '%' and '&' set three flags, and
 * keeps the rest as the request path. It can also rebuild the marked string from those flags.
 * Markers are recognised only in that order, and AbsolutePath prepends them so the rebuilt string
 * repeats the same order.
 */
using System;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Board
{
    public class BoardNavigateRequest
    {
        private string _value;
        private string _requestPath;


        public bool IsNavigated { get; set; }

        public bool IsAllowCancel { get; set; }

        public bool IsRequestedRefreshBeforeNavigating { get; set; }


        public BoardNavigateRequest(string value)
        {
            _value = value;
            // On null or empty input no flag is set and the request path stays null.
            if (string.IsNullOrEmpty(_value))
            {
                return;
            }
            var path = value;
            // Each check sees what is left after the previous strip, so "%@x" sets only
            // IsAllowCancel and leaves "@x" as the path.
            if (path.StartsWith("@"))
            {
                IsNavigated = true;
                path = path.Remove(0, "@".Length);
            }
            if (path.StartsWith("%"))
            {
                IsAllowCancel = true;
                path = path.Remove(0, "%".Length);
            }
            if (path.StartsWith("&"))
            {
                IsRequestedRefreshBeforeNavigating = true;
                path = path.Remove(0, "&".Length);
            }
            _requestPath = path;
        }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(_value); }
        }

        public bool IsBoardRequest
        {
            get { return RequestPath.StartsWith("board:"); }
        }

        public bool IsHttpRequest
        {
            // The prefix "http" also matches "https" paths.
            get { return RequestPath.StartsWith("http"); }
        }

        public string RequestPath
        {
            get { return _requestPath; }
        }

        public string AbsolutePath
        {
            get
            {
                // Markers are prepended innermost first, so "board:a" with all three flags becomes
                // "@%&board:a", matching the order the constructor strips them.
                var builder = RequestPath;
                if (IsRequestedRefreshBeforeNavigating)
                {
                    builder = "&" + builder;
                }
                if (IsAllowCancel)
                {
                    builder = "%" + builder;
                }
                if (IsNavigated)
                {
                    builder = "@" + builder;
                }
                return builder;
            }
        }
    }
}
