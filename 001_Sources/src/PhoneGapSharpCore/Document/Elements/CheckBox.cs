/*
 * A checkbox element whose script widget name is "checkboxradio", the same name radio buttons use.
 */
namespace PhoneGapSharpCore.Document.Elements
{
    public class CheckBox : ToggleButtonBase
    {
        protected override string ScriptName
        {
            get { return "checkboxradio"; }
        }
    }
}
