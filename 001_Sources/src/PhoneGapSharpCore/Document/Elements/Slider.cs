/*
 * A slider element whose script widget name is "slider".
 */
namespace PhoneGapSharpCore.Document.Elements
{
    public class Slider : HtmlElement
    {
        protected override string ScriptName
        {
            get { return "slider"; }
        }
    }
}
