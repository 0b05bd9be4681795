/*
 * A window with a fixed width of 500 that shows a check's message and results. On Loading it
 * injects the consumer's NotifyType name under the key "icon" and renders the consumer's Content
 * as HTML. On Loaded it passes Result and ResultTarget to the page script "setResult". The OK
 * button closes the window. All three properties must be set before the window loads.
 */
using System;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Utility;
using QuestNotesCommon.Command.Check;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.View.Main.Window.Check
{
    /// <summary>
    /// define CheckResultPersonalWindowView
    /// </summary>
    public class CheckResultPersonalWindowView : WindowViewBase
    {
        #region declaration

        HtmlElement container;
        HtmlElement contentText;
        HtmlElement divCheck;
        HtmlElement divCheckTarget;
        HtmlElement buttonOK;

        #endregion

        #region プロパティ

        public QuestNotesCommon.Command.CheckCommandConsumerBase CheckCommandConsumerBase { get; set; }

        public QuestNotesCommon.Command.Check.CheckResult Result { get; set; }

        public QuestNotesCommon.Command.Check.CheckResult ResultTarget { get; set; }

        #endregion // end region on プロパティ

        #region コンストラクタ

        public CheckResultPersonalWindowView()
        {
            InitializeComponent();

            Loading += CheckResultPersonalWindowView_Loading;
            Loaded += CheckResultPersonalWindowView_Loaded;

            buttonOK.Clicked += buttonOK_Clicked;
        }

        void CheckResultPersonalWindowView_Loaded(object sender, EventArgs e)
        {
            // Both results go to the script in this order, Result first and then ResultTarget.
            Invoke("setResult", Result, ResultTarget);
        }

        void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            Window.Close();
        }

        void CheckResultPersonalWindowView_Loading(object sender, EventArgs e)
        {
            // The notify type is injected as its enum name string. This reads
            // CheckCommandConsumerBase, so that property must already be assigned.
            InjectionDictionary.Add("icon" , CheckCommandConsumerBase.NotifyType.ToString());
            // The content goes through HtmlUtility so line breaks display. It is assigned to Html
            // rather than Text.
            contentText.Html = HtmlUtility.ReplaceNewLineEncoded(CheckCommandConsumerBase.Content);
        }

        public override double WindowWidth
        {
            get
            {
                return 500;
            }
        }

        #endregion // end region on コンストラクタ

        void InitializeComponent()
        {
            container = FindElement("container");
            contentText = FindElement("contentText");
            divCheck = FindElement("divCheck");
            divCheckTarget = FindElement("divCheckTarget");
            buttonOK = FindElement("buttonOK");
        }

    }
}
