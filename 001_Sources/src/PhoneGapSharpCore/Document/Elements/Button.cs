/*
 * Wraps an HTML button element, giving the script side the widget name "button".
 */
using PhoneGapSharpCore.Document;

namespace PhoneGapSharpCore.Document.Elements
{
    public class Button : HtmlElement
    {
        protected override string ScriptName
        {
            get { return "button"; }
        }
    }
}
