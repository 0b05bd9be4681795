/*
 * An image element whose Source reads and writes the element's src attribute directly.
 */
namespace PhoneGapSharpCore.Document.Elements
{
    public class Image : HtmlElement
    {
        public virtual string Source
        {
            get { return Attributes["src"]; }
            set { Attributes["src"] = value; }
        }
    }
}
