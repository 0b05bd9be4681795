/*
 * Downloads an RSS document and maps each item element to an RssFeed with its date, title and a
 * cleaned summary. ToList runs inside the try block, so any parse error, or an item missing
 * pubDate, description or title, makes the whole result null rather than failing later during
 * enumeration.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Dependency;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Linq;
using System;

namespace QuestNotesCommon.Model.Service
{
    public class RssClient
    {
        public Task<IEnumerable<RssFeed>> DownloadTaskAsync(string url)
        {
            return DependencyUtility.Current.CreateWebClient().DownloadTaskAsync(url).ContinueWithHandled<string, IEnumerable<RssFeed>>((taskResult) =>
                {
                    try
                    {
                        // The summary drops every space and newline first and only then turns each
                        // "<br/>" into Environment.NewLine. For example, " a b\n<br/>c" becomes
                        // "ab", a newline, then "c".
                        return XDocument.Parse(taskResult.Result).Descendants("item").Select(p => new RssFeed()
                        {
                            PublishedDate = p.Element("pubDate").Value,
                            Summary = p.Element("description").Value.Replace(" ", "").Replace("\n", "").Replace("<br/>",Environment.NewLine),
                            Title = p.Element("title").Value
                        }).ToList() ;
                            
                    }
                    catch
                    {
                        return null;
                    }
                });
        }
    }
}
