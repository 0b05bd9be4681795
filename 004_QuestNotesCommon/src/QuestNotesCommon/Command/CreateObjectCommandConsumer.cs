/*
 * Creates a board object from a CreateObjectCommand on the UI dispatcher and reports the outcome
 * through the command's task. Run checks in order whether creation is allowed now, whether the
 * invoker is in the notify role, whether the ID is already taken and whether it contains '@'; each
 * failure completes the task early. It then picks a location and loads the base character, either
 * locally or asynchronously from the container. Finally it sends an ObjectMessage and completes
 * the task in the reply callback.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// オブジェクト作成コマンド消費者。
    /// </summary>
    [Dependency.ConsumerType(typeof(CreateObjectCommand))]
    public class CreateObjectCommandConsumer : CommandConsumerBase<CreateObjectCommand>
    {
        /// <summary>
        /// The task returned here completes inside Run, in CreateCharacter or in the message reply
        /// callback.
        /// </summary>
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            UserDataManager.AsyncContext.DispatcherBeginInvoke(this.Run, eventInvoker);

            return this.TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            // Creation is refused with an error notification unless CanCreateObject allows it.
            if (!this.CanCreateObject())
            {
                var message = "現在はオブジェクト作成をすることができません。";
                Dependency.DependencyUtility.Current.ShowNotifyTaskAsync(message, View.NotifyWindowButton.OK, View.NotifyWindowType.Error, null);
                TaskSource.TrySetResult(true);
                return;
            }

            // Invokers outside the notify role complete immediately and create nothing.
            if (!eventInvoker.IsInNotifyRole())
            {
                TaskSource.TrySetResult(true);
                return;
            }

            var privateId = this.Command.PrivateId.GetActualValue(eventInvoker);
            var baseCharacterId = this.Command.BaseCharacterId.GetActualValue(eventInvoker);

            // The lookup runs even for an empty ID, but its result only matters when the ID is
            // non-empty.
            var existCharacter = UserDataManager.Scene.GetCharacters().Where(p => p.PrivateId == privateId).FirstOrDefault();

            // An empty ID skips both the duplicate check and the '@' check.
            if (!string.IsNullOrEmpty(privateId))
            {
                if (existCharacter != null)
                {
                    MasterUtility.AddLog("既に同一のIDを持ったオブジェクトが存在します。", CommandLogType.Error);
                    TaskSource.TrySetResult(true);
                    return;
                }
            }

            if (!string.IsNullOrEmpty(privateId))
            {
                // An ID containing '@' is rejected, for example "goblin@1".
                if (privateId.Contains("@"))
                {
                    MasterUtility.AddLog("オブジェクトIDに無効な文字が含まれています。", CommandLogType.Error);
                    TaskSource.TrySetResult(true);
                    return;
                }
            }

            var targetLocation = this.GetTargetLocation(eventInvoker);

            // The local path resolves the character synchronously, while the other path waits for
            // an asynchronous load.
            if (this.Command.IsLocal)
            {
                this.CreateByLocalId(baseCharacterId, privateId, targetLocation);
            }
            else
            {
                this.CreateByCharacterId(baseCharacterId, privateId, targetLocation);
            }
        }

        private void CreateByLocalId(string baseCharacterId, string privateId, Location targetLocation)
        {
            var characterBase = UserDataManager.ScenarioData.Characters.Find(baseCharacterId);
            this.CreateCharacter(baseCharacterId, privateId, targetLocation, characterBase, ObjectMessageType.Create);
        }

        private void CreateCharacter(
            string baseCharacterId, string privateId,
            Location targetLocation, CharacterBase characterBase,
            ObjectMessageType type)
        {
            // When the base character is missing, the matching board list entry is dropped, an
            // error is logged and the task still completes with true.
            if (characterBase == null)
            {
                this.DeleteFromBoardObjectList();
                MasterUtility.AddLog("指定したIDのキャラクターが存在しません。", CommandLogType.Error);
                TaskSource.TrySetResult(true);
                return;
            }

            var revision = new LevelRevision();
            // The level is computed through LevelRevision with 10 passed as the second argument.
            var actualLevel = revision.GetActualLevel(characterBase, 10);
            this.SendCreateObjectMessage(type, privateId, baseCharacterId, targetLocation, actualLevel);
        }

        private void CreateByCharacterId(string baseCharacterId, string privateId, Location targetLocation)
        {
            // The continuation runs on the dispatcher, so CreateCharacter and the message send
            // stay on the UI thread.
            DataContainer.DataContainerManager.CharacterBaseContainer.GetOrLoadAsync(baseCharacterId).ContinueWithOnDispatcher((p) =>
            {
                var characterBase = p.Result;
                this.CreateCharacter(baseCharacterId, privateId, targetLocation, characterBase, ObjectMessageType.CreateById);
            });
        }

        private void DeleteFromBoardObjectList()
        {
            // Matches the board list entry whose Id equals this command's Id; if none matches,
            // nothing is removed.
            var target = UserDataManager.BoardData.ObjectList.Where(p => p.Id == this.Command.Id).FirstOrDefault();

            if (target == null)
            {
                return;
            }

            UserDataManager.BoardData.ObjectList.Remove(target);
        }

        private bool CanCreateObject()
        {
            // True while the object is being initialized, or when the board is not open, or when
            // the board data does not allow activation; only an open board that allows activation
            // and is not initializing blocks creation.
            return this.Command.IsInitializing || !UserDataManager.Character.Board.IsOpened || !UserDataManager.BoardData.IsAllowActivate;
        }

        private void SendCreateObjectMessage(ObjectMessageType type,
            string privateId, string baseCharacterId, Location targetLocation, int actualLevel)
        {
            var objectMessage = new ObjectMessage();
            objectMessage.ObjectId = privateId;
            objectMessage.BaseCharacterId = baseCharacterId;
            objectMessage.Location = targetLocation;
            objectMessage.BoardObject = this.Command.BoardObject;
            objectMessage.Type = type;
            objectMessage.ActualLevel = actualLevel;
            objectMessage.IsVisible = true;
            // A board-object trigger, evaluated once with a null context, sets the initial
            // visibility; with no trigger the object is visible.
            if (this.Command.BoardObject.Trigger != null)
            {
                objectMessage.IsVisible = (this.Command.BoardObject.Trigger.IsTriggered(new Trigger.TriggerContext(null)));
            }

            // A non-empty reply ID registers an empty load task for that character before the
            // command's task completes.
            UserDataManager.QuestNotesClient.SendReplyMessage<string>(objectMessage, (characterId) =>
            {
                if (!string.IsNullOrEmpty(characterId))
                {
                    UserDataManager.ActionManager.CharacterLoadMonitor.CreateEmptyTask(characterId);
                }
                TaskSource.TrySetResult(true);
            });
        }

        private Location GetTargetLocation(EventInvoker eventInvoker)
        {
            // With Stacks false, the nearest available location found by a search passed 50
            // replaces the target; if the search finds none, the original location is kept.
            var targetLocation = this.Command.GetLocation(eventInvoker);
            if (!this.Command.Stacks)
            {
                var selector = new LocationSelector(null);
                var tmpLocation = selector.GetNearestAvailableLocation(targetLocation, true, 50);
                if (tmpLocation != null)
                {
                    targetLocation = tmpLocation.Value;
                }
            }
            return targetLocation;
        }
    }
}
