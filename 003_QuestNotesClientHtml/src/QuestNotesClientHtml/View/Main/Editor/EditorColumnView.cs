/*
 * Renders one editable property as a labelled input whose kind depends on the property's type.
 * Enums get a select, bool gets a toggle, TriggerBase subclasses get a button that opens a trigger
 * editor, and every other type gets a text box. The Loading handler shows only the matching panel
 * and fills it from the property's current value. Commit later writes the edited value back
 * through EditableProperty.SetValue, using the same order of type tests. EditableProperty must be
 * assigned before the control loads, because Loading reads it without a null check.
 */
using System;
using System.Linq;

using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;

using PhoneGapSharpCore;
using QuestNotesCommon.Model.Editor;
using QuestNotesCommon.Extend;
using QuestNotesClientHtml.View.Main.Editor.Trigger;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Attribute;

namespace QuestNotesClientHtml.View.Main.Editor
{
    public class EditorColumnView : HtmlControlBase
    {
        public EditableProperty EditableProperty { get; set; }
        private HtmlElement container;
        private HtmlElement spanHeader;
        private HtmlElement divInput;
        private TextBox input;
        private HtmlElement divSelect;
        private HtmlElement divChoice;
        private ToggleSwitch selectChoice;
        private HtmlElement divTrigger;
        private HtmlElement divTriggerHeader;
        private HtmlElement buttonTrigger;
        /// <summary>
        /// _select is created only for enum properties and _trigger is set only for trigger
        /// properties; Commit reads whichever one belongs to the same type branch.
        /// </summary>
        private EnumSelectSource _select;
        private TriggerBase _trigger;

        public EditorColumnView()
        {
            this.InitializeComponent();
            this.Loading += this.EditorColumnView_Loading;
            this.CascadeDataContextEnabled = false;
        }

        private void EditorColumnView_Loading(object sender, EventArgs e)
        {
            // All four panels start hidden so that exactly one is visible after the type checks
            // below.
            this.divInput.Visibility = Visibility.Hidden;
            this.divChoice.Visibility = Visibility.Hidden;
            this.divSelect.Visibility = Visibility.Hidden;
            this.divTrigger.Visibility = Visibility.Hidden;

            this.spanHeader.Text = this.EditableProperty.Header;

            // Branch order matters: enum first, then bool, then TriggerBase subclasses, then
            // everything else as text. Commit repeats this order so the read side and the write
            // side always agree on the input kind.
            if (this.EditableProperty.Type.IsEnum)
            {
                this.divSelect.Visibility = Visibility.Visible;
                this._select = new EnumSelectSource(this.EditableProperty.Type);
                // The select works on label strings, not enum values: LabelAttribute.GetText turns
                // the current value into the text the select lists.
                this._select.SelectedItem = LabelAttribute.GetText((Enum)this.EditableProperty.GetValue());
                this.DataContext = this._select;
            }
            else if (EditableProperty.Type == typeof(bool))
            {
                this.divChoice.Visibility = Visibility.Visible;
                this.selectChoice.IsChecked = (bool)EditableProperty.GetValue();
            }
            else if(EditableProperty.Type.IsSubclassOf(typeof(TriggerBase)))
            {
                this.divTrigger.Visibility = Visibility.Visible;
                // The `as` cast leaves _trigger null when the property holds no trigger.
                // Convert.ToString(null) then yields an empty header, and the click handler
                // creates a fresh instance on demand.
                this._trigger = this.EditableProperty.GetValue() as TriggerBase;
                this.divTriggerHeader.Text = Convert.ToString(this._trigger);
                // The click handler is attached only in this branch, so the button has no effect
                // for other property types.
                this.buttonTrigger.Clicked += this.ButtonTrigger_Clicked;
            }
            else
            {
                this.divInput.Visibility = Visibility.Visible;
                // Every other type is edited as plain text, and Convert.ToString turns a null
                // value into an empty string.
                this.input.Value = Convert.ToString(EditableProperty.GetValue());
            }
        }

        /// <summary>
        /// Opens the trigger editor on the current trigger. When there is none yet, it uses a new
        /// instance of the property's concrete type, built by its parameterless constructor. An
        /// edit replaces only _trigger and the header text; the property itself changes only when
        /// Commit runs.
        /// </summary>
        private void ButtonTrigger_Clicked(object sender, HtmlElementEventArgs e)
        {
            var view = new WindowView<TriggerEdtiWindowView>()
            {
                WindowContent = { Trigger = this._trigger ?? (TriggerBase)Activator.CreateInstance(this.EditableProperty.Type) }
            };
            view.WindowContent.Edited += (s, e2) =>
            {
                this._trigger = e2.Value;
                this.divTriggerHeader.Text = this._trigger.ToString();
            };
            view.Show();
        }

        /// <summary>
        /// When this column is visible, the value is read from the active input. When it is hidden,
        /// enums get the value Enum.GetValues lists first, bools get false, other non-trigger types
        /// get null, and trigger properties are left untouched.
        /// </summary>
        public void Commit()
        {
            if (this.Visibility == Visibility.Visible)
            {
                if (this.EditableProperty.Type.IsEnum)
                {
                    // Reverses the label lookup by finding the enum value whose label equals the
                    // selected text; First throws InvalidOperationException if no label matches.
                    var value = Enum.GetValues(this.EditableProperty.Type).OfType<Enum>().First(p => LabelAttribute.GetText(p) == this._select.SelectedValue);
                    this.EditableProperty.SetValue(value);
                }
                else if (EditableProperty.Type == typeof(bool))
                {
                    var value = this.selectChoice.IsChecked;
                    EditableProperty.SetValue(value);
                }
                else if (EditableProperty.Type.IsSubclassOf(typeof(TriggerBase)))
                {
                    this.EditableProperty.SetValue(this._trigger);
                }
                else
                {
                    // The raw string from the text box is passed to SetValue unchanged, whatever
                    // the property's declared type.
                    var text = this.input.Value;
                    EditableProperty.SetValue(text);
                }
            }
            else
            {
                if (this.EditableProperty.Type.IsEnum)
                {
                    // Enum.GetValues returns values sorted by their underlying numeric value, so
                    // this is the numerically lowest member, not necessarily the first one
                    // declared.
                    var value = Enum.GetValues(this.EditableProperty.Type).OfType<Enum>().First();
                    this.EditableProperty.SetValue(value);
                }
                else if (EditableProperty.Type == typeof(bool))
                {
                    this.EditableProperty.SetValue(false);
                }
                else if (!this.EditableProperty.Type.IsSubclassOf(typeof(TriggerBase)))
                {
                    this.EditableProperty.SetValue(null);
                }
            }
        }

        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.spanHeader = this.FindElement("spanHeader");
            this.divInput = this.FindElement("divInput");
            this.input = this.FindElement<PhoneGapSharpCore.Document.Elements.TextBox>("input");
            this.divSelect = this.FindElement("divSelect");
            this.divChoice = this.FindElement("divChoice");
            this.selectChoice = this.FindElement<PhoneGapSharpCore.Document.Elements.ToggleSwitch>("selectChoice");
            this.divTrigger = this.FindElement("divTrigger");
            this.divTriggerHeader = this.FindElement("divTriggerHeader");
            this.buttonTrigger = this.FindElement("buttonTrigger");
        }
    }
}
