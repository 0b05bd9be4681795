/*
 * Front end for a key-value store: Set sends the key with the value serialized to JSON, Get
 * requests the stored string and deserializes it to T, and ClearRecords sends clear.
 */
using Newtonsoft.Json;
using PhoneGapSharpCore.Document;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View
{
    public class IndexDbClientView : HtmlControlBase
    {
        private HtmlElement container;

        public IndexDbClientView()
        {
            InitializeComponent();
        }

        public Task<T> Get<T>(string key) {
            return Invoke<string>("getValue", key).ContinueWith( p => {
                // A null reply gives default(T), e.g. null for a class or 0 for int.
                if(p.Result == null)
                    return default(T);
                return JsonConvert.DeserializeObject<T>(p.Result);
            });
        }

        public void Set<T>(string key, T value) {
            Invoke("setValue", key, JsonConvert.SerializeObject(value));
        }

        public void ClearRecords() {
            Invoke("clear");
        }

        private void InitializeComponent()
        {
            container = this.FindElement("container");
        }
    }
}
