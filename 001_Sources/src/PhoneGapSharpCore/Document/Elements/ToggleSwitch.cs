/*
 * A switch drawn with the slider widget. It overrides IsChecked to store the state as the string
 * "true" or "false" in the element's val, instead of the checked prop.
 */
using System;
using PhoneGapSharpCore.Document;

namespace PhoneGapSharpCore.Document.Elements
{
    public class ToggleSwitch : ToggleButtonBase
    {

        bool _isCheked = false;
        public override bool IsChecked
        {
            // Any value other than exactly "true" reads as unchecked.
            get { return this.GetPropertyValue(_isCheked.ToString().ToLower(), "val") == "true"; }
            set
            {
                this.SetPropertyValue(value.ToString().ToLower(), "val");
                _isCheked = value;
            }
        }

        protected override string ScriptName
        {
            get { return "slider"; }
        }
    }
}
