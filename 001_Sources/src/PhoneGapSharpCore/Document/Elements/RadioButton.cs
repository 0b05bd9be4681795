/*
 * A radio button element sharing the "checkboxradio" widget name with checkboxes.
 */
namespace PhoneGapSharpCore.Document.Elements
{
    public class RadioButton : ToggleButtonBase
    {
        protected override string ScriptName
        {
            get { return "checkboxradio"; }
        }
    }
}
