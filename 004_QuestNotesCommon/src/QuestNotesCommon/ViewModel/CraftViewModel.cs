/*
 * Tracks one crafting session: a recipe item, the RecipeData taken from its Recipe effect, the
 * material items placed into it, and a predicted result item. Each change to MaterialItems
 * revalidates them against the recipe and, if they are valid, loads the result item
 * asynchronously. Craft checks the materials and money, asks for confirmation, then sends a
 * CraftMessage and completes its task with the server's reply. Cancel puts the recipe and
 * materials back into the character's items and resets the session, and SetRecipe calls it first
 * when a recipe is already set.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Craft;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;

namespace QuestNotesCommon.ViewModel
{
    public class CraftViewModel : StructuralObjectBase
    {
        [Bindable]
        public CharacterItem RecipeItem { get; private set; }

        [Bindable]
        public CharacterItem ResultItem { get; private set; }
        
        [Bindable]
        public ObservableCollection<CharacterItem> MaterialItems { get; set; }
        
        [Bindable]
        public RecipeData RecipeData { get; private set; }

        /// <summary>
        /// Clearing MaterialItems fires MaterialItems_CollectionChanged, which may start a result
        /// load for the new recipe. Notifications are raised here by hand because these properties
        /// have private setters.
        /// </summary>
        protected void OnRecipeDataChanged()
        {
            MaterialItems.Clear();
            ResultItem = null;

            RaisePropertyChanged(Capitalize.With("RecipeItem"));
            RaisePropertyChanged(Capitalize.With("RecipeData"));
            RaisePropertyChanged(Capitalize.With("ResultItem"));
        }

        public bool SetRecipe(CharacterItem item)
        {
            // A rejected item below still leaves the previous recipe cancelled, because Cancel has
            // already run.
            if (RecipeItem != null) Cancel();

            var recipeEffect = item.EffectList.Where(p => p.ClientEffectType == EffectType.Recipe).FirstOrDefault();
            if (recipeEffect == null)
            {
                UserDataManager.MainView.LogView.AddMessage("レシピではありません。", null);
                return false;
            }

            RecipeItem = item;
            RecipeData = ((RecipeEffect)(recipeEffect.GetEffect())).RecipeData;

            OnRecipeDataChanged();
            return true;
        }

        public CraftViewModel()
        {
            MaterialItems = new ObservableCollection<CharacterItem>();
            // Every change, including the Clear calls in Cancel and OnRecipeDataChanged,
            // recomputes ResultItem.
            MaterialItems.CollectionChanged += MaterialItems_CollectionChanged;
        }

        private void MaterialItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Validate())
            {
                // Captured so that a load which finishes after the recipe has changed can be
                // recognized as stale.
                var recipeData = RecipeData;
                DataContainerManager.ItemContainer.GetOrLoadAsync(recipeData.ItemId).ContinueWithOnDispatcher(p =>
                {
                    // Drops the loaded item if the recipe was replaced or the materials became
                    // invalid while loading.
                    if (RecipeData != recipeData || !Validate()) return;

                    var characterItem = new CharacterItem()
                    {
                        Item = p.Result
                    };

                    // The series carries over only when every material has a series with the same
                    // Id as the first. For example, ids 3, 3, 3 give series 3, while 3, 3, null or
                    // 3, 4 give none.
                    var itemSeries = MaterialItems[0].ItemSeries;

                    if (itemSeries != null)
                    {
                        if (MaterialItems.All(p2 => p2.ItemSeries != null && p2.ItemSeries.Id == itemSeries.Id))
                        {
                            characterItem.ItemSeries = itemSeries;
                        }
                    }

                    ResultItem = characterItem;
                    RaisePropertyChanged(Capitalize.With("ResultItem"));
                });
                return;
            }

            // With no recipe or with invalid materials, the predicted result is cleared.
            ResultItem = null;

            RaisePropertyChanged(Capitalize.With("ResultItem"));
        }

        private bool Validate()
        {
            if (RecipeData == null) return false;

            if (!RecipeData.Validate(MaterialItems)) return false;

            return true;
        }
        
        /// <summary>
        /// Resolves to false when a precheck fails, to the dialog result when it is not true (false
        /// or null), and otherwise to the server's bool reply.
        /// </summary>
        public Task<bool?> Craft()
        {
            if (!Validate())
            {
                UserDataManager.MainView.LogView.AddMessage("素材が足りません。", null);
                return TaskUtility.AsTask<bool?>(false);
            }

            // Money equal to the cost passes this check.
            if (UserDataManager.Character.CharacterBase.PlayerCharacter.TotalMoney < RecipeData.Cost)
            {
                UserDataManager.MainView.LogView.AddMessage("所持金が足りません。", null);
                return TaskUtility.AsTask<bool?>(false);
            }

            var message = "素材を使用して、アイテムを作製してもいいですか？";
            var task = DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, NotifyWindowType.Info, null);

            // Bridges the confirmation dialog and the reply callback into the one task returned to
            // the caller.
            var taskSource = new TaskCompletionSource<bool?>();
            task.ContinueWithHandled(p =>
            {
                if (p.Result == true)
                {
                    var craftMessage = new CraftMessage();
                    craftMessage.RecipeId = RecipeItem.Id;
                    // Material ids are sent in MaterialItems order.
                    craftMessage.MaterialItemIds = MaterialItems.Select(item => item.Id).ToArray();

                    UserDataManager.QuestNotesClient.SendReplyMessage<bool>(craftMessage,
                        result =>
                        {
                            UserDataManager.SoundManager.PlaySystemSound("Sound/craft.mp3", 1.0);
                            // The sound plays and the task completes whatever bool the server
                            // returns.
                            taskSource.SetResult(result);
                        }, false);
                }
                else
                {
                    taskSource.SetResult(p.Result);
                }

            });

            return taskSource.Task;
        }

        /// <summary>
        /// Does nothing without a recipe. RecipeData is nulled before MaterialItems.Clear, so the
        /// triggered handler fails Validate and clears ResultItem.
        /// </summary>
        public void Cancel()
        {
            if (RecipeItem == null) return;

            UserDataManager.Character.CharacterBase.CharacterItem.Add(RecipeItem);
            foreach (var item in MaterialItems)
            {
                UserDataManager.Character.CharacterBase.CharacterItem.Add(item);
            }

            RecipeItem = null;
            RecipeData = null;
            MaterialItems.Clear();
        }
    }
}
