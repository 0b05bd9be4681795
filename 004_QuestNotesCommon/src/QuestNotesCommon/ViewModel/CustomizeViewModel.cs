/*
 * Customizes one skill or one item, chosen by IsSkill and TargetId, using the values held in
 * CustomizeData. Preview loads the target from its data container, sets the serialized data on a
 * clone and opens its detail view without sending anything. Send validates CustomizeData, refuses
 * targets that cannot be customized, asks the user to confirm, and only then sends a customize
 * message. Its task resolves false on any refusal or cancel; otherwise it carries the send's
 * outcome.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;

namespace QuestNotesCommon.ViewModel
{
    public class CustomizeViewModel
    {
        public bool IsSkill { get; set; }

        public string TargetId { get; set; }

        public CustomizeData CustomizeData { get; set; }

        /// <summary>
        /// Fetches the skill or item from its container and returns its Clone(), or null when
        /// nothing is found, so Preview sets Customize on a separate object.
        /// </summary>
        private Task<ICustomizable> LoadData()
        {
            if (IsSkill)
            {
                return DataContainerManager.CharacterSkillContainer.GetOrLoadAsync(TargetId).ContinueWith<ICustomizable>(p =>
                {
                    if (p.Result == null)
                    {
                        return null;
                    }

                    return p.Result.Clone();
                });
            }
            else
            {
                return DataContainerManager.CharacterItemContainer.GetOrLoadAsync(TargetId).ContinueWith<ICustomizable>(p =>
                {
                    if (p.Result == null)
                    {
                        return null;
                    }

                    return p.Result.Clone();
                });
            }
        }

        /// <summary>
        /// A failed load shows an error notice; otherwise the detail view opens showing the
        /// serialized customization.
        /// </summary>
        public void Preview()
        {
            this.LoadData().ContinueWithOnDispatcher(p =>
            {
                if (p.Result == null)
                {
                    DependencyUtility.Current.ShowModalNotifyTaskAsync("読み込みに失敗しました。", NotifyWindowButton.OK, NotifyWindowType.Error);
                    return;
                }

                p.Result.Customize = SerializeUtility.Serializer.Serialize<CustomizeData>(this.CustomizeData);
                DependencyUtility.Current.ShowDetailViewTaskAsync(p.Result);
            });
        }

        public Task<bool> Send()
        {
            // Only the first validation error is shown to the user.
            var invalidResults = Validator.Validate(CustomizeData);
            if (invalidResults.Any())
            {
                DependencyUtility.Current.ShowModalNotifyTaskAsync(invalidResults.First().Message, NotifyWindowButton.OK, NotifyWindowType.Error);

                //送信に失敗した場合はそのまま
                return TaskUtility.False;
            }

            if (IsSkill)
            {
                // Skills marked IsTempByEffect are refused, and so is any skill while ActualLevel
                // is not 0, which the message treats as level sync.
                if (DataContainerManager.CharacterSkillContainer.Get(TargetId).IsTempByEffect)
                {
                    var message2 = "このスキルは固有化できません。";
                    DependencyUtility.Current.ShowModalNotifyTaskAsync(message2, NotifyWindowButton.OK, NotifyWindowType.Error);

                    return TaskUtility.False;
                }

                if (UserDataManager.Character.ActualLevel != 0)
                {
                    var message = "レベルシンク中にスキルの固有化はできません。";
                    DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Error);

                    return TaskUtility.False;
                }
            }
            else
            {
                // Stackable items and currently equipped items are refused.
                if (DataContainerManager.CharacterItemContainer.Get(TargetId).Item.IsEnableStack)
                {
                    var message = "このアイテムは固有化できません。";
                    DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Error);

                    return TaskUtility.False;
                }

                if (UserDataManager.Character.Equip.GetEquippedItemId().Contains(TargetId))
                {
                    var message = "装備中のアイテムは固有化できません。";
                    DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Error);

                    return TaskUtility.False;
                }
            }

            var text = "固有化を行いますか？";
            if (!IsSkill)
            {
                // For items, the prompt adds a line warning that a customized item can no longer
                // be traded.
                text += Environment.NewLine + "(固有化したアイテムはトレードできなくなります。)";
            }
            var task = DependencyUtility.Current.ShowModalNotifyTaskAsync(text, NotifyWindowButton.OKCancel, NotifyWindowType.Info);

            var taskSource = new TaskCompletionSource<bool>();

            // Runs on the dispatcher after the dialog closes; only an OK result (true) sends, and
            // PassThrough hands the send's outcome to taskSource.
            task.ContinueWithOnDispatcher(p =>
            {
                if (p.Result == true)
                {
                    this.SendCustomizeMessage().PassThrough(taskSource);
                }
                else
                {
                    taskSource.SetResult(false);
                }
            });

            return taskSource.Task;
        }

        /// <summary>
        /// Builds the message from IsSkill, TargetId and the serialized CustomizeData, and sends it
        /// with SendReplyMessageAsTask.
        /// </summary>
        private Task SendCustomizeMessage()
        {
            var message = new CustomizeMessage();
            if (this.IsSkill)
            {
                message.Type = CustomizeMessageType.Skill;
            }
            else
            {
                message.Type = CustomizeMessageType.Item;
            }
            message.TargetId = TargetId;
            message.Data = SerializeUtility.Serialize<CustomizeData>(this.CustomizeData);

            return UserDataManager.QuestNotesClient.SendReplyMessageAsTask(message);
        }
    }
}
