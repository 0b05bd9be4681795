/*
 * Holds the player's storage items and storage money, and sends a RepositoryMessage to the server
 * for each change. Load uses the item list cached on UserDataManager.User if there is one.
 * Otherwise it queries OData, sorts and caches the result, and registers every item in the item
 * container before completing. PutItem and RetriveItem change the local collection at once and
 * then send the item ids. SetRepositoryMoney moves money between storage and the character and
 * updates both sides locally.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Utility;
using Simple.OData.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Extend;
using QuestNotesCommon.DataContainer;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;

namespace QuestNotesCommon.ViewModel
{
    public class RepositoryViewModel : StructuralObjectBase
    {
        /// <summary>
        /// This cap limits both the OData query (Top) and the capacity check in PutItem.
        /// </summary>
        public const int MaxItemCount = 200;

        private ObservableCollection<CharacterItem> _characterItems;

        [DataMember]
        public ObservableCollection<CharacterItem> CharacterItems
        {
            get
            {
                return _characterItems;
            }
            set
            {
                // Change notification is raised only when a different collection instance is
                // assigned, not when items are added to or removed from it.
                if (_characterItems != value)
                {
                    _characterItems = value;
                    RaisePropertyChanged(Capitalize.With("CharacterItems"));
                }
            }
        }

        public Task<List<CharacterItem>> Load()
        {
            if (UserDataManager.User.CharacterItem != null)
            {
                CharacterItems = UserDataManager.User.CharacterItem;

                // The cached path returns a new list built by ToList, wrapped as a finished task,
                // and does no query.
                return UserDataManager.User.CharacterItem.ToList().AsTask();
            }
            else
            {
                // The completion source turns the OData callback into the returned task; the query
                // itself is started inside TaskUtility.Run.
                TaskCompletionSource<List<CharacterItem>> taskSource = new TaskCompletionSource<List<CharacterItem>>();

                PhoneGapSharpCore.Utility.TaskUtility.Run(() =>
                {
                    var client = ODataClientFactory.Create();
                    var parameters = new Dictionary<string, object> {    
                        { "user", new ODataParam(UserDataManager.UserId) }
                    };

                    // Item is expanded because the sort below reads Item.Type.
                    ODataClientExtend.Load<CharacterItem>(client.For<CharacterItem>().Expand("ItemSeries", "Item").Top(MaxItemCount).Parameters(parameters)).
                        ContinueWithOnDispatcher(p =>
                        {
                            // On failure or cancellation the cache is left unset, so the next Load
                            // queries again.
                            if (p.IsFaulted)
                            {
                                taskSource.SetException(p.Exception);
                                return;
                            }
                            if (p.IsCanceled)
                            {
                                taskSource.SetCanceled();
                                return;
                            }

                            // Sorts by Item.Type descending, then by ActualName ascending; an item
                            // of type 2 comes before any item of type 1.
                            CharacterItems = p.Result.OrderByDescending(p2 => p2.Item.Type).ThenBy(p2 => p2.ActualName).ToObservableCollection();

                            UserDataManager.User.CharacterItem = CharacterItems;

                            var tasks = new List<Task>();

                            foreach (CharacterItem item in CharacterItems)
                            {
                                tasks.Add(DataContainerManager.CharacterItemContainer.Set(item));
                            }

                            // The task completes only after every container Set task has finished,
                            // and it yields p.Result in query order, not the sorted collection.
                            UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithHandled(p2 =>
                            {
                                taskSource.SetResult(p.Result);
                            });

                        });
                });

                return taskSource.Task;
            }
        }

        /// <summary>
        /// 倉庫ルド設定を行います。
        /// </summary>
        /// <param name="value"></param>
        public void SetRepositoryMoney(int value)
        {
            if (UserDataManager.Character == null)
            {
                return;
            }

            // value is the new storage amount. It must lie between 0 and storage plus character
            // money; with 100 in storage and 50 on the character, 0 to 150 is accepted.
            if (value < 0 || value > UserDataManager.User.Money + UserDataManager.Character.CharacterBase.PlayerCharacter.Money)
            {
                UserDataManager.MainView.LogView.AddMessage("入力内容が正しくありません。");

                return;
            }

            // If value equals the current storage amount, nothing is sent and nothing changes.
            if (UserDataManager.User.Money != value)
            {
                var requestMessage = new RepositoryMessage();
                requestMessage.Money = value;
                requestMessage.Type = RepositoryMessageType.SetMoney;
                UserDataManager.QuestNotesClient.SendMessage(requestMessage, true);

                // Continuing the example, value 30 gives 70, which is withdrawn to the character
                // (50 becomes 120). Value 150 gives -50, which is deposited (the character goes to
                // 0).
                int plusRuld = UserDataManager.User.Money - value;

                UserDataManager.Character.CharacterBase.PlayerCharacter.Money += plusRuld;

                if (plusRuld > 0)
                {
                    UserDataManager.MainView.LogView.AddMessage(string.Format("{0}ルド引き出しました。", plusRuld));
                }
                else
                {
                    UserDataManager.MainView.LogView.AddMessage(string.Format("{0}ルド預けました。", Math.Abs(plusRuld)));
                }

                UserDataManager.User.Money = value;
            }
        }


        /// <summary>
        /// 倉庫にアイテムを入れます
        /// </summary>
        /// <param name="items"></param>
        public bool PutItem(IEnumerable<CharacterItem> items)
        {
            // Because the test is >=, the total must stay below 200. With 195 stored, five more
            // are rejected and four are accepted. Every passed item is counted, even one already
            // in storage.
            if (CharacterItems.Count + items.Count() >= MaxItemCount)
            {
                UserDataManager.MainView.LogView.AddMessage("倉庫の容量を超えています。");

                return false;
            }

            foreach (var item in items)
            {
                // Items already in storage are not added twice, but their ids are still sent.
                if (!CharacterItems.Contains(item))
                {
                    CharacterItems.Add(item);
                }
            }

            var message = new RepositoryMessage();
            message.CharacterItemIds = items.Select(p => p.Id).ToArray();
            message.Type = RepositoryMessageType.Add;
            UserDataManager.QuestNotesClient.SendMessage(message, true);

            return true;
        }

        /// <summary>
        /// 倉庫からアイテムを取り出します
        /// </summary>
        /// <param name="items"></param>
        public bool RetriveItem(IEnumerable<CharacterItem> items)
        {
            foreach (var item in items)
            {
                // Items are matched by Id; ids not found locally are skipped here but still sent,
                // and the method always returns true.
                CharacterItem retOldItem = CharacterItems.Find(item.Id);
                if (retOldItem != null)
                {
                    CharacterItems.Remove(retOldItem);
                }
            }

            var message = new RepositoryMessage();
            message.CharacterItemIds = items.Select(p => p.Id).ToArray();
            message.Type = RepositoryMessageType.Delete;
            UserDataManager.QuestNotesClient.SendMessage(message, true);

            return true;
        }
    }
}
