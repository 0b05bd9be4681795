/*
 * Displays a value in a given color by calling the control's script functions display or
 * displayPop through Invoke. The class itself only forwards the arguments.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.Utility;
using QuestNotesCommon.Dependency;
namespace QuestNotesClientHtml.View.Common
{
    public class NumberShowingView : HtmlControlBase
    {
        #region Field

        private HtmlElement container;

        #endregion

        #region Contructor


        public NumberShowingView()
        {
            this.InitializeComponent();
        }


        #endregion

        #region Private Method

        /// <summary>
        /// duration defaults to 1000 and is passed through unchanged; ShowPop sends no duration.
        /// </summary>
        public void Show(string value, string color, int duration = 1000)
        {

            this.Invoke("display", value, color, duration);
        }

        public void ShowPop(string value, string color)
        {
            this.Invoke("displayPop", value, color);
        }
        #endregion


        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
        } 
    }
}
