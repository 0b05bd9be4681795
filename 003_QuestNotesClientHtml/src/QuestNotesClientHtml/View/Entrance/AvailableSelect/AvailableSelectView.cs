/*
 * A popup that lists the user's selectable characters with checkboxes and sends the checked
 * character values through the view model as the available set. On load it waits for all
 * character-loading tasks, wraps each result as a Checkable, and only then binds the view model.
 * canCancel decides whether the popup can be dismissed without sending; when it can't, the single
 * visible button both sends and closes. Close(true) follows a send, and Close(false) follows a
 * plain cancel.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.Model;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.View.Log;
using System;
using System.Linq;

namespace QuestNotesClientHtml.View.Entrance.AvailableSelect
{
    public partial class AvailableSelectView
    {
        #region Fields.

        /// <summary>
        /// When false, the cancel button acts as a confirm button and the OK area is hidden.
        /// </summary>
        private bool _canCancel;

        private AvailableSelectViewModel _viewModel;

        #endregion

        #region Constructors.

        public AvailableSelectView(QuestNotesCommon.Model.Service.IServiceClient client, bool canCancel)
        {
            this.InitializeComponent();
            this.Width                             = 600;
            this.Height                            = 500;
            this.Title                             = "スロット選択";
            _canCancel = canCancel;
            _viewModel = new AvailableSelectViewModel(client);
            // Cascading data context is turned off, and the view model is bound only in the Loaded
            // handler.
            this.CascadeDataContextEnabled = false;
            this.Loaded                            += this.AvailableSelectView_Loaded;
            this.buttonCancel.Clicked              += this.ButtonCancel_Clicked;
            this.buttonOK.Clicked                  += this.ButtonOK_Clicked;

            if (canCancel)
            {
                // The injected label decides what the one shared button reads, depending on
                // whether cancel is allowed.
                this.InjectionDictionary.Add("buttonText", "キャンセル");
            }
            else
            {
                this.divButtonOK.Visibility = Visibility.Hidden;
                this.InjectionDictionary.Add("buttonText", "OK");
            }
        }

        #endregion

        #region Event Method.

        private void ButtonOK_Clicked(object sender, HtmlElementEventArgs e)
        { 
            // Only the checked entries are sent; their Value is the wrapped character.
            var list = _viewModel.Characters.Where(p => p.IsChecked).Select(p => p.Value);

            _viewModel.SendAvailableCharacterIdMessage(list).ContinueWithIfOnDispatcher(p =>
            {
                this.Close(true);
            });
        }

        private void ButtonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            // A cancellable popup closes with false and sends nothing.
            if (_canCancel)
            {
                this.Close(false);
                return;
            }

            // A non-cancellable popup treats this button as confirmation: it sends the checked
            // characters and closes with true.
            var list = _viewModel.Characters.Where(p => p.IsChecked).Select(p => p.Value);

            _viewModel.SendAvailableCharacterIdMessage(list).ContinueWithIfOnDispatcher( p =>
            {
                this.Close(true);
            });
             
        }

        private void AvailableSelectView_Loaded(object sender, EventArgs e)
        {
            // ToList runs the loading once, so the same task objects are awaited and then read.
            var tasks = _viewModel.LoadSelectableCharacters().ToList();

            UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithOnDispatcher(p =>
            {
                // Entries are added in task order, not completion order, because the loop walks
                // the list after WhenAll.
                foreach (var task in tasks)
                {
                    var checkCharacter = new Checkable<QuestNotesCommon.Model.Entity.Character>(task.Result);
                    _viewModel.Characters.Add(checkCharacter);
                }

                //Bind them again.
                this.DataContext = _viewModel;
            });
        }
        #endregion
    }
}
