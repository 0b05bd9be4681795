/*
 * Shows the round state for the HTML client on the tactics view of the main layout. Each override
 * fetches that view again from the layout root and forwards to it. Ending a scene stops the view's
 * timer, hides the waiting window and closes the panel. Showing the action view first puts it into
 * the panel container and then starts its timer.
 */
using System.Collections.Generic;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View;
using QuestNotesClientHtml.View.Main.Panel.TacticsPanel;
using QuestNotesCommon.Model.Action;

namespace QuestNotesClientHtml.Manager
{
    /// <summary>
    /// HTMLクライアントのアクション管理です。
    /// ラウンドの状態を戦術パネル(TacticsView)に表示します。
    /// </summary>
    public class ActionManager : ActionManagerBase
    {
        private static TacticsView GetTacticsView()
        {
            // Needs the main layout to exist, because GetLayoutRootView returns null before that.
            return UserDataManager.GetLayoutRootView().TacticsView;
        }

        /// <summary>
        /// ラウンドの開始時に戦術パネルを初期状態に戻します。
        /// </summary>
        protected override void InitializeActiveView()
        {
            GetTacticsView().Refresh();
        }

        /// <summary>
        /// 途中から再開したラウンドを表示します。
        /// </summary>
        protected override void RestoreRoundView()
        {
            GetTacticsView().ShowRestoreTimer();
        }

        /// <summary>
        /// シーンの終了時に戦術パネルと待機ウィンドウを閉じます。
        /// </summary>
        protected override void EndSceneView()
        {
            var view = GetTacticsView();
            view.StopTimer();
            view.WaitingWindow.Visibility = Visibility.Hidden;
            PanelContainer.Instance.Close(view);
        }

        protected override void ShowReactionView(IEnumerable<ActionData> roundActionDatas)
        {
            GetTacticsView().DemandReaction(roundActionDatas);
        }

        protected override void ShowActionView()
        {
            var view = GetTacticsView();
            // Replace comes before StartTimer, so the timer only runs once the view is in the
            // panel.
            PanelContainer.Instance.Replace(view);
            view.StartTimer();
        }

        protected override void ShowWaitView()
        {
            GetTacticsView().CloseAndWait();
        }

        public override void SelectReaction(string characterId)
        {
            GetTacticsView().SelectReaction(characterId);
        }

        /// <summary>
        /// プロットした後、次に手動でプロットするパーティーメンバーを操作対象にします。
        /// </summary>
        public override void OnAddManualPlot(bool isAction)
        {
            // The base class picks the next party member to plot manually, and isAction is passed
            // on unchanged.
            SetOperationContextForManualPlot(isAction);
        }
    }
}
