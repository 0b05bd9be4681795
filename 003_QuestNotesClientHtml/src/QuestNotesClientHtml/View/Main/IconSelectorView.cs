/*
 * Lets the player pick a stamp or a face icon from a popup, or upload a new face image into a
 * slot. IconSelectorViewModel builds the item list once, in its constructor. In stamp mode it
 * holds six numbered stamps. In face mode it holds a clear entry, the character's stored face ids,
 * and empty placeholders up to the user's limit. Page script calls SelectAt or EditAt with an item
 * index, and both paths end by raising Selected with an icon id and closing with a true result.
 */
using System.Collections.Generic;
using System.Linq;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Extend;
using QuestNotesClientHtml.Manager;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.View;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.View.Log;

namespace QuestNotesClientHtml.View.Main
{
    public class IconSelectItem : StructuralObjectBase
    {
        public string Id { get; set; }
        [PhoneGapSharpCore.Json.Bindable]
        public bool IsStamp { get; set; }
        [PhoneGapSharpCore.Json.Bindable]
        public string ImageUrl { get; set; }
    }

    public class IconSelectorViewModel : StructuralObjectBase
    {
        public bool IsStamp { get; set; }

        [PhoneGapSharpCore.Json.Bindable]
        public System.Collections.ObjectModel.ObservableCollection<IconSelectItem> Icons { get; set; }

        public IconSelectorViewModel(bool isStamp)
            : base()
        {
            IsStamp = isStamp;
            Icons = new System.Collections.ObjectModel.ObservableCollection<IconSelectItem>();

            if (isStamp)
            {
                // Stamp ids are "1" to "6", and each URL ends in "/ClientBin/stamp/{id}.png".
                for (int i = 1; i <= 6; i++)
                {
                    var item = new IconSelectItem();
                    item.Id = i.ToString();
                    item.IsStamp = true;
                    item.ImageUrl = "https://www.web-server.example" + "/ClientBin/stamp/" + item.Id + ".png";
                    Icons.Add(item);
                }
            }
            else
            {
                // The first face item has id "", so selecting it yields "", the same id the empty
                // placeholders carry; only the index tells them apart.
                var clear = new IconSelectItem();
                clear.Id = "";
                clear.ImageUrl = CharacterUtility.GetFaceImage(QuestNotesCommon.Manager.UserDataManager.Character, "");
                Icons.Add(clear);

                foreach (var id in this.GetFaceIds())
                {
                    var item = new IconSelectItem();
                    item.Id = id;

                    // Placeholders get no ImageUrl, so it stays null.
                    if (string.IsNullOrEmpty(id) == false)
                    {
                        item.ImageUrl = CharacterUtility.GetFaceImage(QuestNotesCommon.Manager.UserDataManager.Character, id);
                    }
                    Icons.Add(item);
                }
            }
        }

        /// <summary>
        /// Yields the stored ids first, then "" placeholders so that, together with the clear item,
        /// the list reaches the limit. For example, limit 8 with 3 stored ids gives 8 - (3 + 1) = 4
        /// placeholders and 8 items in all. When the stored ids already reach limit - 1, no
        /// placeholders are added.
        /// </summary>
        public IEnumerable<string> GetFaceIds()
        {
            var tempFaceIds = QuestNotesCommon.Manager.UserDataManager.Character.CharacterBase.PlayerCharacter.GetTempFaceIds();
            foreach (var id in tempFaceIds)
            {
                yield return id;
            }

            for (int i = 0; i < QuestNotesCommon.Manager.UserDataManager.User.GetFaceIconCountLimit() - (tempFaceIds.Count() + 1); i++)
            {
                yield return "";
            }
            
        }
    }

    public class IconSelectorView : PopupView
    {
        public IconSelectorViewModel ViewModel
        {
            get
            {
                // Null when DataContext holds something other than an IconSelectorViewModel.
                return this.DataContext as IconSelectorViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public event System.EventHandler<EventArgs<string>> Selected;
        protected virtual void OnSelected(EventArgs<string> e)
        {
            if (Selected != null)
            {
                Selected(this, e);
            }
        }

        public IconSelectorView(bool isStampMode)
        {
            InitializeComponent();
            var viewModel = new IconSelectorViewModel(isStampMode);
            this.DataContext = viewModel;
        }

        protected override void OnShowing()
        {
            // Clicking the overlay closes this popup, and the header-less layout is used.
            Popup.CanCloseByClickedOverlay = true;
            Popup.IsVisibleHeader = false;
            base.OnShowing();
        }

        [ScriptCallable(typeof(ScriptCaller<IconSelectorView, int>))]
        public void SelectAt(int index)
        {
            // An index outside Icons throws from the collection indexer before anything is raised.
            OnSelected(new EventArgs<string>(ViewModel.Icons[index].Id));
            Close(true);
        }

        [ScriptCallable(typeof(ScriptCaller<IconSelectorView, int>))]
        public void EditAt(int index)
        {
            // The index is the position in Icons, counted with the clear item at 0.
            UploadImage(UploadType.Icon, index);
        }

        private void UploadImage(UploadType type, int index)
        {
            DependencyUtility.Current.SelectFile(ResourceType.Face).ContinueWithOnDispatcher(p =>
            {
                // A cancelled or empty pick ends silently, before any loading indicator appears.
                if (p == null || p.Result == null) return;

                var loadingId = DependencyUtility.Current.ShowLoading("Uploading...");
                // Adding an int to a string concatenates, so the slot index prefixes the new id;
                // index 2 gives "2" followed by the new id.
                var iconId = index + FaceFragment.CreateNewId();
                var host = "@" + iconId;
                // The uploaded file id is the character id, then "@", then the icon id.
                var fileId = QuestNotesCommon.Manager.UserDataManager.Character.Id + host;

                var client = new FileServiceClient();
                client.Upload(QuestNotesCommon.Manager.UserDataManager.Character.Id, p.Result, type, fileId).ContinueWith(p2 =>
                {
                    // Closed before the result is checked, so the indicator disappears on both
                    // success and failure.
                    DependencyUtility.Current.CloseLoading(loadingId);
                    if (p2.Exception != null)
                    {
                        // On failure the user gets a notice with an OK button, and the popup stays
                        // open with nothing raised.
                        var message = "アップロードに失敗しました。";
                        DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Information, null);
                        return;
                    }
                    var url = CharacterUtility.GetFaceImage(QuestNotesCommon.Manager.UserDataManager.Character, iconId);
                    // Slot 0 also becomes the character's main face image.
                    if (index == 0)
                    {
                        QuestNotesCommon.Manager.UserDataManager.Character.UpdateFaceImage(url);
                        QuestNotesCommon.Manager.UserDataManager.Character.CharacterBase.UpdateImage(type);
                    }

                    // Stores the new id at the same index, then saves the temp face id list with
                    // UpdateTempFaceIds.
                    QuestNotesCommon.Manager.UserDataManager.Character.CharacterBase.PlayerCharacter.SetTempFaceIdAt(index, iconId);
                    QuestNotesCommon.Manager.UserDataManager.Character.CharacterBase.UpdateTempFaceIds();

                    OnSelected(new EventArgs<string>(iconId));
                    Close(true);
                });
                
            });
        }

        HtmlElement container;
        private void InitializeComponent()
        {
            container = FindElement("container");
        }
    }
}
