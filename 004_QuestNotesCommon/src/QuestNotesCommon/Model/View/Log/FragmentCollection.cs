/*
 * A list of text fragments that can be built from one plain string and flattened back into text.
 * Load starts loading on every DetailFragment in the list and combines those tasks into one
 * through the shared async context. ToString joins each fragment's Text in list order, whether or
 * not any loading has finished.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QuestNotesCommon.Manager;
using QuestNotesCommon.View;
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Service;
using Newtonsoft.Json;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.View.Log;
using System.Collections;

namespace QuestNotesCommon.Model.View.Log
{
    public class FragmentCollection : List<TextFragment>
    {
        public FragmentCollection() : base()
        {

        }

        public FragmentCollection(IEnumerable<TextFragment> fragments)
            : base(fragments)
        {

        }

        /// <summary>
        /// Wraps the whole string in a single plain TextFragment.
        /// </summary>
        public FragmentCollection(string text)
            : base()
        {
            Add(new TextFragment() { Text = text});
        }

        public Task Load()
        {
            List<Task> taskList = new List<Task>();
            // OfType skips every fragment that is not a DetailFragment, so plain text fragments
            // are never loaded.
            foreach (var item in this.OfType<DetailFragment>())
            {
                taskList.Add(item.Load());
            }
            return UserDataManager.AsyncContext.WhenAll(taskList);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var item in this)
            {
                builder.Append(item.Text);
            }
            return builder.ToString();
        }
    }
}
