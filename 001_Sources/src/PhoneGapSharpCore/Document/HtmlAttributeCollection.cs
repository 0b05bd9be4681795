/*
 * Holds an element's attributes in a dictionary. Once the owning element's parent is loaded, it
 * also pushes each assignment to the page through a jQuery attr call on the element's global id.
 */
using System.Collections;
using System.Collections.Generic;

namespace PhoneGapSharpCore.Document
{
    /// <summary>
    /// HtmlElementの属性。
    /// ロード前はテンプレートに書き込むために保持し、ロード後はWeb側に反映する。
    /// </summary>
    public class HtmlAttributeCollection : IEnumerable<KeyValuePair<string, string>>
    {
        private Dictionary<string, string> _attributes = new Dictionary<string, string>();

        public HtmlElement HtmlElement { get; set; }

        public string this[string key]
        {
            get
            {
                string value;
                // A missing key returns null rather than throwing, because TryGetValue leaves
                // value at its default.
                _attributes.TryGetValue(key, out value);
                return value;
            }
            set
            {
                _attributes[key] = value;
                // Each link is checked because an attribute may be set before the collection has
                // an element or before that element's parent is loaded. In those cases the value
                // is only stored.
                if (HtmlElement != null && HtmlElement.Parent != null && HtmlElement.Parent.IsLoaded)
                {
                    BindManager.Instance.ScriptInvoker.Invoke(string.Format("$('#{0}').attr", HtmlElement.GlobalId), key, value);
                }
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _attributes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
