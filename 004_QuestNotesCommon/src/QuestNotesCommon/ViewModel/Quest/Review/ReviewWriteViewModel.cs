/*
 * Lets a player check for, and send, a review of the current scenario. CheckAlreadyWrited queries
 * for a review by this user for that scenario and stores the first match in BeforeReview, which
 * IsAlreadySended reads. Send posts a ReviewMessage carrying the rating, the scenario and the
 * text.
 */
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Extend;
using PhoneGapSharpCore.Utility;

namespace QuestNotesCommon.ViewModel.Quest.Review
{
    public class ReviewWriteViewModel
    {
        public QuestNotesCommon.Model.Entity.Review BeforeReview { get; private set; }
        public bool IsAlreadySended { get { return BeforeReview != null; } }

        public ReviewWriteViewModel()
        {
            
        }

        public Task CheckAlreadyWrited()
        {
            //投票済みかチェック
            return TaskUtility.Run(() =>
            {
                ODataFilterCreator<QuestNotesCommon.Model.Entity.Review> filter = new ODataFilterCreator<QuestNotesCommon.Model.Entity.Review>();
                var client = ODataClientFactory.Create().For<QuestNotesCommon.Model.Entity.Review>();
                filter.AddFilter(p => p.UserId, UserDataManager.UserId);
                string scenarioId = UserDataManager.Character.CharacterBase.PlayerCharacter.CurrentScenarioId;
                filter.AddFilter(p => p.ScenarioId, scenarioId);

                client.Filter(filter.ToString()); 
                // FirstOrDefault leaves BeforeReview null when no review matches, so
                // IsAlreadySended then reads false.
                return ODataClientExtend.Load(client).ContinueWithHandled(p => BeforeReview = p.Result.FirstOrDefault());
            }).AsSequence();
        }

        /// <summary>
        /// ToRate converts the report reason into a rating, so reports travel the same path as
        /// reviews.
        /// </summary>
        public Task Send(ReportReason reason, string text)
        {
            return Send(reason.ToRate(), text);
        }

        public Task Send(int rating, string text)
        {
            // A positive rating logs a review notice, and zero or below logs a report notice. The
            // line is logged before the message is sent.
            if (rating > 0) UserDataManager.MainView.LogView.AddMessage("レビューを送信しました。");
            else UserDataManager.MainView.LogView.AddMessage("報告を送信しました。");

            var taskSource = new TaskCompletionSource<bool>();

            var message = new ReviewMessage();
            message.Rate = rating;
            message.ScenarioId = UserDataManager.Character.CharacterBase.PlayerCharacter.CurrentScenarioId;
            message.Description = text;

            // The returned task completes true only when the reply callback fires. If no reply
            // arrives, it stays pending.
            UserDataManager.QuestNotesClient.SendReplyMessage(message, () => taskSource.SetResult(true), false);

            return taskSource.Task;
        }
    }
}
