/*
 * Shows short-lived messages through a script-side "addMessage" function, passing the text, the
 * DisplayTime constant and the message type name. On Loading it binds to the main log view's view
 * model. AddMessage forwards a message only while IsEnabled is true, and wraps dice data in
 * DicessData when it is supplied. A static Instance property lets callers keep a shared reference.
 */
using System;

using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;

using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Log
{
    public class TemporaryLogView : HtmlControlBase
    {
        #region フィールド
        private const int DisplayTime = 5000;
        private HtmlElement log;
        #endregion

        #region プロパティ
        public static TemporaryLogView Instance { get; set; }
        public bool IsEnabled { get; set; }
        #endregion

        public TemporaryLogView()
        {
            this.InitializeComponent();
            this.IsEnabled = true;
            this.Loading += this.TemporaryLogView_Loading;
        }

        private void TemporaryLogView_Loading(object sender, EventArgs e)
        {
            // Reads the main view's log view model when this control starts loading, so the main
            // view and its log view must already exist by then.
            var viewModel = UserDataManager.MainView.LogView.ViewModel;
            this.DataContext = viewModel;
        }

        #region パブリックメソッド
        public void AddMessage(string text, ChatMessageType type, IDicesData dicesData = null)
        {
            if (this.IsEnabled)
            {
                if (dicesData == null)
                {
                    // type.ToString() passes the enum member's name, not its number, to the script
                    // side.
                    this.Invoke("addMessage", text, DisplayTime, type.ToString());
                }
                else
                {
                    this.Invoke("addMessage", text, DisplayTime, type.ToString(), new DicessData(dicesData));
                }
            }
        }
        #endregion

        private void InitializeComponent()
        {
            this.log = this.FindElement("log");
        }
    }
}
