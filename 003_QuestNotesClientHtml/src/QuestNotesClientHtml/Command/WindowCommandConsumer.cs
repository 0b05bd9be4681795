/*
 * Handles a window command by running the registered events, then switching on the command's
 * window type on the UI thread. Depending on the type, it opens a floating window, swaps the main
 * panel and selects a tab, or loads an entity and shows its detail view. Invoke posts Run to the
 * dispatcher and returns the shared task source's task, which Run completes with true before doing
 * any other work. The command's target id is resolved against the event invoker once and reused as
 * a scenario id, an entity id or a download address. Board-related branches first pass a
 * quest-state check that logs a message and refuses while a quest is running.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using QuestNotesCommon;
using QuestNotesCommon.Command;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Service;
using QuestNotesClientHtml.View;
using QuestNotesClientHtml.View.Main.Panel;
using QuestNotesClientHtml.View.Main.Panel.RepositoryPanel;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesClientHtml.View.Main.Window.Craft;
using QuestNotesClientHtml.View.Main.Window.Customize;
using QuestNotesClientHtml.View.Main.Window.Party;
using QuestNotesClientHtml.View.Main.Window.Quest;

namespace QuestNotesClientHtml.Command
{
    /// <summary>
    /// ウィンドウのコマンド実行を処理するコンシューマです。
    /// </summary>
    [ConsumerType(typeof(WindowCommand))]
    public class WindowCommandConsumer : CommandConsumerBase<WindowCommand>
    {
        /// <summary>
        /// Runs the base event handling first, then queues Run on the dispatcher. The returned task
        /// is the one Run sets to true as its first step, so awaiting it waits only until Run
        /// starts, not until a window is shown or a download finishes.
        /// </summary>
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            // 登録されているイベントを実行します。
            base.Invoke(eventInvoker);

            // ウィンドウのオープンはUIスレッドで実行する
            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);

            return TaskSource.Task;
        }

        public override Task<bool> InvokeAsBackground(EventInvoker eventInvoker)
        {
            return null;
        }

        /// <summary>
        /// Gate for the board-related branches. It returns true when no quest is running. Otherwise
        /// it writes the refusal message to the log view and returns false, so callers just return
        /// without adding any feedback of their own.
        /// </summary>
        private Boolean IsRequireOpenBoard()
        {
            if (UserDataManager.IsInQuest() == true)
            {
                UserDataManager.MainView.LogView.AddMessage("クエスト中は開くことができません。");
                return false;
            }
            else
            {
                return true;
            }
        }

        // Uiスレッド
        private void Run(EventInvoker eventInvoker)
        {
            // Completed before any branch runs, so the command reports true even when a branch
            // refuses, no branch matches, or a later download fails.
            TaskSource.TrySetResult(true);

            // Fetched once for the panel branches; the window and detail branches do not use it.
            var mainPanel = QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().MainPanelView;
            // Resolved against the invoker. Depending on the branch, it becomes a scenario id, a
            // character, item or skill id, or an address to download.
            String replacedId = this.Command.TargetId.GetActualValue(eventInvoker);

            if (this.Command.WindowCommandType == WindowCommandType.RoomOpen)
            {
                // Only the check runs: during a quest it logs the refusal, otherwise nothing
                // opens, and the bool result is discarded.
                IsRequireOpenBoard();
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.QuestOpen)
            {
                if (IsRequireOpenBoard() == false)
                {
                    return;
                }

                var window = new WindowView<QuestWindowView>();
                // The scenario id is set on the content's view model before Show.
                window.WindowContent.ViewModel.ScenarioId = replacedId;
                window.Show();
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.QuestSearchOpen)
            {
                if (IsRequireOpenBoard() == false)
                {
                    return;
                }

                // The predicate accepts any QuestSearchWindowView, so a second one is refused with
                // a log message while one is already open.
                if (QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().WindowLayoutView.HasWindow<QuestSearchWindowView>(p => true) == true)
                {
                    UserDataManager.MainView.LogView.AddMessage("既にウィンドウが存在します。");
                    return;
                }

                var window = new WindowView<QuestSearchWindowView>();
                window.Show();
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.MarkSearchOpen)
            {
                if (IsRequireOpenBoard() == false)
                {
                    return;
                }

                // Same window type as QuestSearchOpen, but without the existing-window check, and
                // flagged as a board search before Show.
                var window = new WindowView<QuestSearchWindowView>();
                window.WindowContent.IsBoardSearch = true;
                window.Show();
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.PartySearchOpen)
            {
                if (IsRequireOpenBoard() == false)
                {
                    return;
                }

                // Shows the room manager view, the same panel that BookmarkPanelOpen shows.
                PanelContainer.Instance.Replace(mainPanel.CommunityView.RoomView.ManagerView);
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.FriendSearchOpen)
            {
                if (IsRequireOpenBoard() == false)
                {
                    return;
                }

                // The tab is selected in a continuation after the panel swap's task completes.
                // This branch uses index 1, while RoomPanelOpen, NewsPanelOpen and FriendPanelOpen
                // use 0, 2 and 3.
                PanelContainer.Instance.Replace(mainPanel.CommunityView)
                    .ContinueWith(task => { mainPanel.CommunityView.TabControl.SelectedIndex = 1; });

                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.BufferOpen)
            {
                if (IsRequireOpenBoard() == false)
                {
                    return;
                }

                // A new RepositoryView is built for each command instead of reusing a view held by
                // the main panel.
                var repositoryPanelView = new RepositoryView();
                PanelContainer.Instance.Replace(repositoryPanelView);
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.CraftOpen)
            {
                if (IsRequireOpenBoard() == false)
                {
                    return;
                }

                // The craft window is limited to one instance in the same way as the quest search
                // window.
                if (QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().WindowLayoutView.HasWindow<CraftWindowView>(p => true) == true)
                {
                    UserDataManager.MainView.LogView.AddMessage("既にウィンドウが存在します。");
                    return;
                }

                var window = new WindowView<CraftWindowView>();
                window.Show();
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.CharacterOpen)
            {
                // No quest check here. The continuation runs on the dispatcher. A null character
                // result falls back to the base container with the same id, and that result is
                // shown with an explicit null second argument.
                DataContainerManager.CharacterContainer.GetOrLoadAsync(replacedId)
                    .ContinueWithOnDispatcher(p =>
                    {
                        // キャラクターが読み込めない場合はデフォルトを読み込む
                        if (p.Result == null)
                        {
                            DataContainerManager.CharacterBaseContainer.GetOrLoadAsync(replacedId)
                                .ContinueWithOnDispatcher(p2 => DependencyUtility.Current.ShowDetailViewTaskAsync(p2.Result, null));
                        }
                        else
                        {
                            DependencyUtility.Current.ShowDetailViewTaskAsync(p.Result);
                        }
                    });
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.ItemOpen)
            {
                // Unlike the character branch, the loaded result goes straight to the detail view
                // with no null fallback.
                DataContainerManager.CharacterItemContainer.GetOrLoadAsync(replacedId)
                    .ContinueWithOnDispatcher(p =>
                    {
                        DependencyUtility.Current.ShowDetailViewTaskAsync(p.Result);
                    });

                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.SkillOpen)
            {
                // Same pattern as ItemOpen, against the skill container.
                DataContainerManager.CharacterSkillContainer.GetOrLoadAsync(replacedId)
                    .ContinueWithOnDispatcher(p =>
                    {
                        DependencyUtility.Current.ShowDetailViewTaskAsync(p.Result);
                    });

                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.RssOpen)
            {
                // The window is created before the download but shown only after success. When the
                // task carries an exception, a modal notice appears and the window is never shown.
                var window = new WindowView<TextWindowView>();
                window.Title = "RSS";

                new RssClient().DownloadTaskAsync(replacedId).ContinueWithOnDispatcher(p =>
                {
                    if (p.Exception != null)
                    {
                        var message = "指定したURLの内容が読み込めません。";

                        DependencyUtility.Current.ShowModalNotifyTaskAsync(
                            message,
                            QuestNotesCommon.View.NotifyWindowButton.CloseButton);
                        return;
                    }

                    StringBuilder sb = new StringBuilder();
                    // Takes at most the first five feeds, three lines each (date, title, summary),
                    // so five feeds yield fifteen lines.
                    foreach (RssFeed feed in p.Result.Take(5))
                    {
                        sb.AppendLine(feed.PublishedDate);
                        sb.AppendLine(feed.Title);
                        sb.AppendLine(feed.Summary);
                    }

                    window.WindowContent.Text = sb.ToString();
                    window.Show();
                });

                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.NoticeOpen)
            {
                var window = new WindowView<TextWindowView>();
                window.Title = "Notice";

                // Downloads through the dependency's web client and shows the raw response text
                // unchanged, with the same failure notice as the RSS branch.
                DependencyUtility.Current.CreateWebClient().DownloadTaskAsync(replacedId)
                    .ContinueWithOnDispatcher(p =>
                    {
                        if (p.Exception != null)
                        {
                            var message = "指定したURLの内容が読み込めません。";

                            DependencyUtility.Current.ShowModalNotifyTaskAsync(
                                message,
                                QuestNotesCommon.View.NotifyWindowButton.CloseButton);
                            return;
                        }

                        window.WindowContent.Text = p.Result;
                        window.Show();
                    });
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.CustomizeOpen)
            {
                if (IsRequireOpenBoard() == false)
                {
                    return;
                }

                // Like CraftOpen and QuestSearchOpen, this branch refuses a second
                // CustomizeWindowView while one exists.
                if (QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().WindowLayoutView.HasWindow<CustomizeWindowView>(p => true) == true)
                {
                    UserDataManager.MainView.LogView.AddMessage("既にウィンドウが存在します。");
                    return;
                }

                var window = new WindowView<CustomizeWindowView>();
                window.Show();
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.CharacterPanelOpen)
            {
                // From here on, the panel branches skip the quest check. CharacterView tabs are 0
                // for characters, 1 for party and 2 for items.
                PanelContainer.Instance.Replace(mainPanel.CharacterView)
                    .ContinueWith(task => { mainPanel.CharacterView.TabControl.SelectedIndex = 0; });
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.ItemPanelOpen)
            {
                PanelContainer.Instance.Replace(mainPanel.CharacterView)
                    .ContinueWith(task => { mainPanel.CharacterView.TabControl.SelectedIndex = 2; });
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.PartyPanelOpen)
            {
                PanelContainer.Instance.Replace(mainPanel.CharacterView)
                    .ContinueWith(task => { mainPanel.CharacterView.TabControl.SelectedIndex = 1; });
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.ItemCreatePanelOpen)
            {
                // ItemView and SkillView are swapped in with no tab selection.
                PanelContainer.Instance.Replace(mainPanel.ItemView);
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.SkillCreatePanelOpen)
            {
                PanelContainer.Instance.Replace(mainPanel.SkillView);
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.ConfigPanelOpen)
            {
                // ConfigView tabs are 0 for config, 1 for user and 2 for log.
                PanelContainer.Instance.Replace(mainPanel.ConfigView)
                    .ContinueWith(task => { mainPanel.ConfigView.TabControl.SelectedIndex = 0; });
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.UserPanelOpen)
            {
                PanelContainer.Instance.Replace(mainPanel.ConfigView)
                    .ContinueWith(task => { mainPanel.ConfigView.TabControl.SelectedIndex = 1; });
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.LogPanelOpen)
            {
                PanelContainer.Instance.Replace(mainPanel.ConfigView)
                    .ContinueWith(task => { mainPanel.ConfigView.TabControl.SelectedIndex = 2; });
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.RoomPanelOpen)
            {
                PanelContainer.Instance.Replace(mainPanel.CommunityView)
                    .ContinueWith(task => { mainPanel.CommunityView.TabControl.SelectedIndex = 0; });
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.FriendPanelOpen)
            {
                PanelContainer.Instance.Replace(mainPanel.CommunityView)
                    .ContinueWith(task => { mainPanel.CommunityView.TabControl.SelectedIndex = 3; });
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.NewsPanelOpen)
            {
                PanelContainer.Instance.Replace(mainPanel.CommunityView)
                    .ContinueWith(task => { mainPanel.CommunityView.TabControl.SelectedIndex = 2; });
                return;
            }
            else if (this.Command.WindowCommandType == WindowCommandType.BookmarkPanelOpen)
            {
                // Last branch; any other command type leaves Run having done nothing beyond
                // completing the task.
                PanelContainer.Instance.Replace(mainPanel.CommunityView.RoomView.ManagerView);
                return;
            }
        }
    }
}
