/*
 * Represents a group of radio buttons. Refresh re-applies the checkboxradio widget to the inputs
 * under the element whose id is the parent id plus this id. Script can call
 * OnSelectedValueChanged, which raises SelectedValueChanged on the task context while the element
 * is enabled.
 */
using System;
using System.Collections.Generic;

namespace PhoneGapSharpCore.Document.Elements
{
    public class RadioButtonCollection : HtmlElement
    {
        public override void Refresh()
        {
            var groupName = Parent.Id + Id;
            var attribute = string.Format("$(\"#{0} input\").", groupName);
            BindManager.Instance.ScriptInvoker.Invoke(attribute + "checkboxradio", "refresh");
        }

        public string SelectedValue
        {
            get; set;
        }

        public event EventHandler<HtmlElementEventArgs> SelectedValueChanged;
        [ScriptCallable(typeof(ScriptCaller<RadioButtonCollection>))]
        public void OnSelectedValueChanged()
        {
            if (IsEnabled && SelectedValueChanged != null)
            {
                TaskContext.RunOnContext(() => SelectedValueChanged(this, new PhoneGapSharpCore.Document.HtmlElementEventArgs()));
            }
        }

        /// <summary>
        /// The change handler, bound to the parent's id, is emitted only if SelectedValueChanged
        /// has a subscriber at the moment this runs.
        /// </summary>
        public override IEnumerable<EventStript> GetEventHandlerScript()
        {
            var result = new List<EventStript>();
            var baseScripts = base.GetEventHandlerScript();
            result.AddRange(baseScripts);
            if (SelectedValueChanged != null)
            {
                result.Add(GetEventScript(this.Parent.Id, "change", "OnSelectedValueChanged"));
            }
            return result;
        }
    }
}
