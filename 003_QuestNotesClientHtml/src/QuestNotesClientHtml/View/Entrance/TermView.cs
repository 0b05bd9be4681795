/*
 * Terms-of-use popup sized to 90% of the screen width and 80% of its height, filled from the
 * Terms.txt resource with newlines converted for HTML. With HasCheckBox it shows an accept area
 * whose button is disabled until the checkbox is checked. Without it, it shows a plain OK button.
 * OK and accept close with true, cancel with false.
 */
using System;
using PhoneGapSharpCore.Document.Elements;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Utility;
using QuestNotesClientHtml.Resoruce;
using PhoneGapSharpCore.Document;

namespace QuestNotesClientHtml.View.Entrance
{
    public class TermView : PopupView
    {

        HtmlElement content;
        HtmlElement divOK;
        HtmlElement buttonOK;

        HtmlElement divOKWithCheckBox;
        CheckBox checkbox;
        Button buttonOKWithAccept;
        HtmlElement buttonCancel;



        /// <summary>
        /// Has to be set before the Loading event, which reads it to choose which button area to
        /// hide.
        /// </summary>
        public bool HasCheckBox { get; set; }

        public TermView()
        {
            InitializeComponent();




            buttonOK.Clicked += TermVieww_Clicked;
            buttonOKWithAccept.Clicked += ButtonOKWithAccept_Clicked;
            buttonCancel.Clicked += ButtonCancel_Clicked;



            this.Width = Screen.Width * 0.9;
            this.Height = Screen.Height * 0.8;

            this.Title = "利用規約";

            this.Loaded += TermView_Loaded;
            this.Loading += TermView_Loading;
        }

        private void ButtonOKWithAccept_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Close(true);
        }



        private void ButtonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Close(false);
        }

        private void TermView_Loading(object sender, EventArgs e)
        {
            if (this.HasCheckBox)
            {

                // Content height is the popup height minus room for the button area: 110 px with
                // the checkbox row and 70 px without. For example, a height of 800 gives 690 or
                // 730.
                int height = (int)this.Height.Value - 110;

                InjectionDictionary.Add("height", StyleUtility.ToPixelText(height));
                checkbox.Checked += Checkbox_Checked;
                divOK.Visibility = Visibility.Hidden;
            }
            else
            {

                int height = (int)this.Height.Value - 70;

                InjectionDictionary.Add("height", StyleUtility.ToPixelText(height));
                divOKWithCheckBox.Visibility = Visibility.Hidden;

            }

        }

        private void Checkbox_Checked(object sender, HtmlElementEventArgs e)
        {
            // Sets the accept button's enabled state to the checkbox's current checked state.
            buttonOKWithAccept.IsEnabled = checkbox.IsChecked;
        }

        /// <summary>
        /// The accept button starts disabled so the checkbox must be ticked before accepting.
        /// </summary>
        private void TermView_Loaded(object sender, EventArgs e)
        {
            if (this.HasCheckBox)
            {
                this.buttonOKWithAccept.IsEnabled = false;
            }

            var loader = new ResourceLoader();
            
            var termText = HtmlUtility.ReplaceNewLineEncoded( loader.Load("Terms.txt"));
            this.content.Html = termText;
        }

        public void TermVieww_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Close(true);
        }

        private void InitializeComponent()
        {
            content = this.FindElement("content");
            divOK = this.FindElement("divOK");
            buttonOK = this.FindElement("buttonOK");
            divOKWithCheckBox = this.FindElement("divOKWithCheckBox");
            checkbox = this.FindElement<CheckBox>("checkbox");
            buttonOKWithAccept = this.FindElement<Button>("buttonOKWithAccept");
            buttonCancel = this.FindElement("buttonCancel");
        }




    }
}
