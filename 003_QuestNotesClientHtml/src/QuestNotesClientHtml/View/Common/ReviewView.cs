/*
 * Form that either writes a review, made of a rating plus text, or files a report, made of a
 * reason plus text. Which one depends on the tab the script side last reported through
 * OnChangeType. Validate checks the fields for the current mode. SendReview hands them to the
 * ReviewWriteViewModel created with the control and returns its task.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Message;
using QuestNotesCommon.Utility;
using QuestNotesCommon.ViewModel.Quest.Review;
using System.Threading.Tasks;
namespace QuestNotesClientHtml.View.Common
{
    public class ReviewView : HtmlControlBase
    {

        #region Field

        private bool _isReport;
        private ReviewWriteViewModel _viewModel;

        private HtmlElement container;
        private HtmlElement tabReview;
        private HtmlElement tabReport;
        private HtmlElement divReview;
        private RatingView rating;
        private TextBox textArea;
        private HtmlElement divReport;
        private Select selectType;
        private TextBox textAreaReport;




        #endregion


        #region Event

        /// <summary>
        /// 切り替えたときの処理
        /// </summary>
        [ScriptCallable(typeof(ScriptCaller<ReviewView, bool>))]
        public void OnChangeType(bool isReport)
        {
            if (isReport)
            {
                // Only switching to report shows the Report tutorial; switching back to review
                // does nothing extra.
                TutorialUtility.ShowTutorial(TutorialType.Report);
            }
            _isReport = isReport;
        }
        #endregion
        #region Constructor

        public ReviewView()
        {
            this.InitializeComponent();
            _viewModel = new ReviewWriteViewModel();
            textArea.KeyUp += textArea_KeyUp;
            textAreaReport.KeyUp += TextAreaReport_KeyUp;
        }

        void TextAreaReport_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == KeyCode.Enter)
            {
                this.textAreaReport.Blur();
            }
        }

        void textArea_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == KeyCode.Enter)
            {
                // Enter only blurs the text area; no text is changed here.
                this.textArea.Blur();
            }
        }

        #endregion


        public bool Validate()
        {

            if (_isReport)
            {
                if (string.IsNullOrEmpty(textAreaReport.Value))
                {
                    return false;
                }
            }
            else
            {
                var ratingValue = rating.Value;
                // A review needs a rating other than 0 and non-empty text; a report only needs
                // non-empty text.
                if (!ratingValue.HasValue || ratingValue == 0 || string.IsNullOrEmpty(textArea.Value))
                {
                    return false;
                }
            }
            return true;
        }

        public Task SendReview()
        {

            // In review mode the rating is doubled and truncated to int, so 3.5 becomes 7. This
            // relies on rating having a value, which Validate checks.
            if (_isReport)
            {
                //通知
                var reason = selectType.SelectedIndex.ToEnum<ReportReason>();
                // The selected option's index is converted with ToEnum to a ReportReason.
                return _viewModel.Send(reason, textAreaReport.Value);
            }
            else
            {
                //レビュー
                return _viewModel.Send((int)(rating.Value.Value * 2), textArea.Value);
            }
        }


        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.tabReview = this.FindElement("tabReview");
            this.tabReport = this.FindElement("tabReport");
            this.divReview = this.FindElement("divReview");
            this.rating = this.FindControl<RatingView>("rating");
            this.textArea = this.FindElement<TextBox>("textArea");
            this.divReport = this.FindElement("divReport");
            this.selectType = this.FindElement<Select>("selectType");
            this.textAreaReport = this.FindElement<TextBox>("textAreaReport");
        } 
    }
}
