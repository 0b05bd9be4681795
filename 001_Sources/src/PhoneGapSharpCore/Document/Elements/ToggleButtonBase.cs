/*
 * Shared base for checkbox, radio and switch elements. IsChecked goes through the element's
 * property helpers on the "checked" prop and keeps a cached field. Script generation adds a change
 * handler when Checked has subscribers, and also a statement setting checked when IsChecked is
 * true. OnChecked is the script-callable entry that raises Checked on the task context if enabled.
 */
using System;
using System.Collections.Generic;
using PhoneGapSharpCore.Document;

namespace PhoneGapSharpCore.Document.Elements
{
    public abstract class ToggleButtonBase : HtmlElement
    {
        bool _isCheked = false;
        public virtual bool IsChecked
        {
            get
            {
                return this.GetPropertyValue(_isCheked, "prop", "checked");
            }
            set
            {
                // The field stores whatever SetPropertyValue returns, which may differ from the
                // value assigned.
                _isCheked = this.SetPropertyValue(value, "prop", "checked");
            }
        }

        public override IEnumerable<EventStript> GetEventHandlerScript()
        {
            var result = new List<EventStript>();
            var baseScripts = base.GetEventHandlerScript();
            result.AddRange(baseScripts);
            if (Checked != null)
            {
                result.Add(GetEventScript(this.Parent.Id, "change", "OnChecked"));
            }
            // Reading IsChecked here goes through GetPropertyValue, so the emitted initial state
            // follows that helper's result.
            if (IsChecked)
            {
                result.Add(GetScript(string.Format("prop(\"checked\",\"true\")")));
            }
            return result;
        }

        public event EventHandler<HtmlElementEventArgs> Checked;
        [ScriptCallable(typeof(ScriptCaller<ToggleButtonBase>))]
        public void OnChecked()
        {
            if (IsEnabled && Checked != null)
            {
                TaskContext.RunOnContext(() => Checked(this, new PhoneGapSharpCore.Document.HtmlElementEventArgs()));
            }
        }

    }
}
