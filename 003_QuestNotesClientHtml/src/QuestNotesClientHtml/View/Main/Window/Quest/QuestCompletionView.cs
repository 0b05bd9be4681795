/*
 * A quest-completion dialog that shows rewards through QuestCompletionViewModel and can collect a
 * review before the completed scenario is committed. On Loading, the view model loads the current
 * scenario and then becomes the DataContext. On Loaded, a message explains the cases where no
 * reward is given. Ticking the checkbox reveals the ReviewView. OK then validates and sends the
 * review, and only commits the scenario and closes the window in the dispatcher continuation of
 * the send task. With the checkbox unticked, OK commits and closes at once.
 */
namespace QuestNotesClientHtml.View.Main.Window.Quest
{
    using PhoneGapSharpCore;
    using PhoneGapSharpCore.Document;
    using PhoneGapSharpCore.Document.Elements;
    using QuestNotesCommon.Dependency;
    using QuestNotesCommon.Enums;
    using QuestNotesCommon.Extend;
    using QuestNotesCommon.Manager;
    using QuestNotesCommon.Utility;
    using QuestNotesCommon.View;
    using QuestNotesClientHtml.View.Common;
    using System;
    using System.Threading.Tasks;

    public class QuestCompletionView : WindowViewBase
    {
        private QuestCompletionViewModel _viewModel;
        private HtmlElement container;
        private HtmlElement divMessage;
        private HtmlElement divCheckbox;
        private CheckBox checkbox;
        private ReviewView reviewView;
        private HtmlElement divButtonOK;
        private HtmlElement buttonOK;

        public QuestCompletionView()
        {
            this.InitializeComponent();
            base.CascadeDataContextEnabled = false;
            this._viewModel = new QuestCompletionViewModel();
            // The review form starts hidden, and checkbox_Checked shows or hides it.
            this.reviewView.Visibility = Visibility.Invisible;
            this.checkbox.Checked += new EventHandler<HtmlElementEventArgs>(this.checkbox_Checked);
            this.buttonOK.Clicked += new EventHandler<HtmlElementEventArgs>(this.buttonOK_Clicked);
            base.Loading += new EventHandler<EventArgs>(this.QuestCompletionView_Loading);
            base.Loaded += new EventHandler<EventArgs>(this.QuestCompletionView_Loaded);
        }

        private void QuestCompletionView_Loading(object sender, EventArgs e)
        {
            this._viewModel.OnLoading();
            // The DataContext is set here rather than in the constructor, after OnLoading has
            // filled CharacterScenario.
            base.DataContext = this._viewModel;
        }

        private void QuestCompletionView_Loaded(object sender, EventArgs e)
        {
            this.Title = "QuestComplete";
            // The checks run in order and only the first match sets the message: first an
            // already-completed scenario, then a master character, then a user who is the
            // scenario's own master. If none match, divMessage is left unchanged.
            if (this._viewModel.CharacterScenario.IsCompleted)
            {
                this.divMessage.Text = "既にクリアしたクエストなので報酬はもらえません。";
            }
            else if (UserDataManager.Character.CharacterBase.IsMaster())
            {
                this.divMessage.Text = $"マスターはクエストをクリアしても報酬はもらえません。{Environment.NewLine}クエストを公開したり、セッションを行うことで経験点が手に入ります。{Environment.NewLine}(未実装)";
            }
            else if (UserDataManager.UserId == this._viewModel.CharacterScenario.Scenario.MasterId)
            {
                this.divMessage.Text = $"自分のクエストをクリアしても報酬はもらえません。{Environment.NewLine}クエストを公開したり、セッションを行うことでマスターに経験点が手に入ります。{Environment.NewLine}(未実装)";
            }
        }

        private void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            // The checkbox decides whether a review is needed. When it is unchecked, review
            // handling is skipped entirely.
            if (this.checkbox.IsChecked)
            {
                if (this.reviewView.Validate())
                {
                    // Commit and Close wait until the SendReview task finishes, and the
                    // continuation runs on the dispatcher.
                    QuestNotesCommon.Extend.TaskExtend.ContinueWithOnDispatcher(this.reviewView.SendReview(), delegate (Task p) {
                        this._viewModel.CharacterScenario.Commit();
                        this.Window.Close();
                    });
                }
                else
                {
                    // The window stays open so the user can enter a review. The notify task is not
                    // awaited.
                    DependencyUtility.Current.ShowModalNotifyTaskAsync("レビューを入力してください。", NotifyWindowButton.OK, NotifyWindowType.Warning, null);
                }
            }
            else
            {
                this._viewModel.CharacterScenario.Commit();
                this.Window.Close();
            }
        }

        private void checkbox_Checked(object sender, HtmlElementEventArgs e)
        {
            if (this.checkbox.IsChecked)
            {
                // The tutorial for this view is requested each time the box becomes checked.
                TutorialUtility.ShowTutorial(TutorialType.QuestCompletionView);
                this.reviewView.Visibility = Visibility.Visible;
            }
            else
            {
                this.reviewView.Visibility = Visibility.Invisible;
            }
            // This runs after either branch, so the window position is recalculated whenever the
            // review's visibility changes.
            this.Window.AdjustTop();
        }

        public override double WindowWidth
        {
            get
            {
                return 500.0;
            }
        }

        private void InitializeComponent()
        {
            this.container = base.FindElement("container");
            this.divMessage = base.FindElement("divMessage");
            this.divCheckbox = base.FindElement("divCheckbox");
            this.checkbox = base.FindElement<CheckBox>("checkbox");
            this.reviewView = base.FindControl<ReviewView>("reviewView");
            this.divButtonOK = base.FindElement("divButtonOK");
            this.buttonOK = base.FindElement("buttonOK");
        }
    }
}
