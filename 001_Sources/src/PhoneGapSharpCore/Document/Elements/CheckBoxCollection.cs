/*
 * Represents a group of check boxes on the page. Refresh asks the page script to refresh every
 * input inside the element whose DOM id is the parent id followed by this id. A change event on
 * the parent calls OnSelectedValueChanged, which raises SelectedValuesChanged on the task context
 * only while the element is enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PhoneGapSharpCore.Document.Elements
{
    public class CheckBoxCollection : HtmlElement
    {
        public override void Refresh()
        {
            // The ids are joined with no separator, so parent "main" and id "Box" give the
            // selector #mainBox input.
            var groupName = Parent.Id + Id;
            var attribute = string.Format("$(\"#{0} input\").", groupName);
            BindManager.Instance.ScriptInvoker.Invoke(attribute + "checkboxradio", "refresh");
        }

        public ObservableCollection<string> SelectedValues
        {
            get; set;
        }

        public event EventHandler<HtmlElementEventArgs> SelectedValuesChanged;
        [ScriptCallable(typeof(ScriptCaller<CheckBoxCollection>))]
        public void OnSelectedValueChanged()
        {
            if (IsEnabled && SelectedValuesChanged != null)
            {
                TaskContext.RunOnContext(() => SelectedValuesChanged(this, new PhoneGapSharpCore.Document.HtmlElementEventArgs()));
            }
        }

        public override IEnumerable<EventStript> GetEventHandlerScript()
        {
            var result = new List<EventStript>();
            var baseScripts = base.GetEventHandlerScript();
            result.AddRange(baseScripts);
            if (SelectedValuesChanged != null)
            {
                // The change handler is attached to the parent's id, not this element's, and only
                // if a subscriber exists when the script is generated.
                result.Add(GetEventScript(this.Parent.Id, "change", "OnSelectedValueChanged"));
            }
            return result;
        }
    }
}
