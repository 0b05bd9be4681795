/*
 * Plain holder for one feed entry; title, summary and date stay raw strings.
 */
using System;

namespace QuestNotesCommon.Model.Service
{
    public class RssFeed
    {
        public String Title { get; set; }
        public String Summary { get; set; }
        public String PublishedDate { get; set; }
        public Uri Url { get; set; }
    }
}
