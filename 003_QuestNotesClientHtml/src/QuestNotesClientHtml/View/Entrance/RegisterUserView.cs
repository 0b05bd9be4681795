/*
 * Popup for manual account registration. On load it binds a new RegisterUserViewModel and
 * repositions the popup whenever IsReceivedNewsLetter changes. OK validates the model and shows
 * the first error if there is one. Otherwise it registers through a fresh service client and
 * closes that connection when the call ends. The popup closes with true only on success. Cancel
 * closes with false, and the terms link opens TermView without its checkbox.
 */
using System;
using System.Linq;
using PhoneGapSharpCore.Document.Elements;
using PhoneGapSharpCore;
using QuestNotesCommon.Extend;
using System.ComponentModel;
using QuestNotesCommon.ViewModel.Entrance;
using QuestNotesCommon.Model.Entity;
using QuestNotesClientHtml.Resoruce;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.View;
using PhoneGapSharpCore.Utility;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Model.Service;



namespace QuestNotesClientHtml.View.Entrance
{
    public class RegisterUserView : PopupView
    {
        TextBox inputName;
        TextBox inputPassword;
        TextBox inputPasswordConfirm;
        HtmlElement Label1;
        TextBox inputMailAddress;
        HtmlElement terms;
        HtmlElement checkbox;
        HtmlElement buttonOK;
        HtmlElement buttonCancel;



        public RegisterUserView()
        {
            InitializeComponent();


            this.Width = 500;

            this.buttonOK.Clicked += buttonOK_Clicked;

            this.Loaded += RegisterUserView_Loaded;

            terms.Clicked += buttonTerms_Clicked;

            this.buttonCancel.Clicked += RegisterUserView_Clicked;

            this.Title = "新規登録";


        }

        public void RegisterUserView_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Close(false);
        }


        public void buttonTerms_Clicked(object sender, HtmlElementEventArgs e)
        {
            var p = new TermView();
            p.Show();
        }



        private void RegisterUserView_Loaded(object sender, EventArgs e)
        {
            var viewModel = new RegisterUserViewModel();
            this.DataContext = viewModel;
            viewModel.PropertyChanged += Register_PropertyChanged;
        }

        /// <summary>
        /// A change to IsReceivedNewsLetter can change the popup's layout, so its position is
        /// recalculated.
        /// </summary>
        private void Register_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.IsPropertyOf(Capitalize.With("IsReceivedNewsLetter")))
            {
                this.Popup.Reposition();
            }
        }


        public void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
        {


            // Only the first validation error is shown, and registration is skipped while any
            // error remains.
            var errorResult = Validator.Validate(this.DataContext).FirstOrDefault();
            if (errorResult != null)
            {
                DialogView.ShowModalDialogTaskAsync(errorResult.Message);
                return;
            }
            var model = this.DataContext as RegisterUserViewModel;

            var client = DependencyUtility.Current.CreateService();
            model.RegisterUser(client,model.UserId, model.Password, model.EmailAddress, model.IsReceivedNewsLetter).ContinueWithOnDispatcher(taskResult =>
                    {
                        // The connection is closed on both outcomes. On failure the popup stays
                        // open for another try.
                        client.CloseConnection();
                        if (taskResult.Result)
                        {
                            this.Close(true);
                        }
                    });



        }

        private void InitializeComponent()
        {
            inputName = this.FindElement<TextBox>("inputName");
            inputPassword = this.FindElement<TextBox>("inputPassword");
            inputPasswordConfirm = this.FindElement<TextBox>("inputPasswordConfirm");
            Label1 = this.FindElement("Label1");
            inputMailAddress = this.FindElement<TextBox>("inputMailAddress");
            terms = this.FindElement("terms");
            checkbox = this.FindElement("checkbox");
            buttonOK = this.FindElement("buttonOK");
            buttonCancel = this.FindElement("buttonCancel");
        }

    }
}
