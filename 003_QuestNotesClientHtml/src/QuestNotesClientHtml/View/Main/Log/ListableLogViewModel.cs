using System.Collections.ObjectModel;
using System.ComponentModel;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesClientHtml.Manager;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.ViewModel;

namespace QuestNotesClientHtml.View.Main.Log
{
    using BindableAttribute = PhoneGapSharpCore.Json.BindableAttribute;
    using UserDataManager = QuestNotesCommon.Manager.UserDataManager;

    public class ListableLogViewModel : LogViewModel
    {
        [Bindable]
        public string CurrentText
        {
            get { return CurrentTextField; }
            set
            {
                if (CurrentTextField != value)
                {
                    CurrentTextField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(CurrentText)));
                }
            }
        }
        private string CurrentTextField;

        [Bindable]
        public bool IsOpenedList
        {
            get { return IsOpenedListField; }
            set
            {
                if (IsOpenedListField != value)
                {
                    IsOpenedListField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(IsOpenedList)));
                    // IsClosedList has no field of its own. Both names are raised so views bound
                    // to either one stay in step.
                    RaisePropertyChanged(Capitalize.With(nameof(IsClosedList)));
                }
            }
        }
        private bool IsOpenedListField;

        [Bindable]
        public bool IsClosedList
        {
            get { return !IsOpenedListField; }
            set
            {
                // This stores the negation in the shared field. Setting IsClosedList = true leaves
                // IsOpenedListField false.
                if (IsOpenedListField != !value)
                {
                    IsOpenedListField = !value;
                    RaisePropertyChanged(Capitalize.With(nameof(IsOpenedList)));
                    RaisePropertyChanged(Capitalize.With(nameof(IsClosedList)));
                }
            }
        }

        [Bindable]
        public ObservableCollection<TalkLogItem> Items { get; set; }

        /// <summary>
        /// The constructor always seeds one fixed board entry at Items[0] and selects it, so
        /// SelectedLogItem is never null after construction.
        /// </summary>
        public ListableLogViewModel(QuestNotesCommon.Message.BroadcastType type)
            : base(type)
        {
            // Lists start opened. IsClosedList reads the same field, so it starts false.
            IsOpenedList = true;

            Items = new ObservableCollection<TalkLogItem>();
            Items.Add(new TalkLogItem()
            {
                CharacterBase = new CharacterBase()
                {
                    FaceImage = DependencyUtility.Current.GetResourcePath("Image/board.png"),
                    Name = "全体"
                },
                LastMessage = ""
            });

            TargetThumbnailUrl = Items[0].CharacterBase.FaceImage;
            TargetName = Items[0].CharacterBase.Name;

            // Selecting through the setter also subscribes to the item's PropertyChanged and
            // derives IsCharacterSelected from whether CharacterBase.Id is empty.
            SelectedLogItem = Items[0];
        }

        [Bindable]
        public string CurrentWritingStatusText { get { return CurrentWritingStatusTextField; } set { if (CurrentWritingStatusTextField != value) { CurrentWritingStatusTextField = value; RaisePropertyChanged(Capitalize.With(nameof(CurrentWritingStatusText))); } } }
        private string CurrentWritingStatusTextField;

        [Bindable]
        public string TargetName { get { return TargetNameField; } set { if (TargetNameField != value) { TargetNameField = value; RaisePropertyChanged(Capitalize.With(nameof(TargetName))); } } }
        private string TargetNameField;

        [Bindable]
        public string TargetThumbnailUrl { get { return TargetThumbnailUrlField; } set { if (TargetThumbnailUrlField != value) { TargetThumbnailUrlField = value; RaisePropertyChanged(Capitalize.With(nameof(TargetThumbnailUrl))); } } }
        private string TargetThumbnailUrlField;

        [Bindable]
        public string FaceUrl { get { return FaceUrlField; } set { if (FaceUrlField != value) { FaceUrlField = value; RaisePropertyChanged(Capitalize.With(nameof(FaceUrl))); } } }
        private string FaceUrlField;

        [Bindable]
        public bool IsCharacterSelected { get { return _isCharacterSelectedField; } set { if (_isCharacterSelectedField != value) { _isCharacterSelectedField = value; RaisePropertyChanged(Capitalize.With(nameof(IsCharacterSelected))); } } }
        private bool _isCharacterSelectedField;

        private TalkLogItem _selectedLogItem;
        public TalkLogItem SelectedLogItem
        {
            get
            {
                return _selectedLogItem;
            }
            set
            {
                // Detach from the previous item first, so only the current selection updates
                // CurrentWritingStatusText. Selecting the same item again removes the handler and
                // then adds it back, so it never runs twice.
                if (_selectedLogItem != null)
                    _selectedLogItem.PropertyChanged -= Value_PropertyChanged;

                _selectedLogItem = value;

                // value and value.CharacterBase must be non-null. The field is already replaced
                // before these reads.
                this.TargetThumbnailUrl = value.CharacterBase.FaceImage;
                this.TargetName = value.CharacterBase.Name;
                this.IsCharacterSelected = !string.IsNullOrEmpty(value.CharacterBase.Id);
                this.CurrentWritingStatusText = value.WritingStatusText;
                this.FaceUrl = CharacterUtility.GetFaceImage(UserDataManager.Character, value.FaceId);

                value.PropertyChanged += Value_PropertyChanged;
            }
        }

        private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The comparison uses the Capitalize.With form of the name because
            // RaisePropertyChanged sends names in that form.
            if (e.PropertyName == Capitalize.With(nameof(WritingStatusText)))
            {
                // The sender is the selected item, because this handler is only attached to the
                // current selection.
                var listable = sender as LogViewModel;
                this.CurrentWritingStatusText = listable.WritingStatusText;
            }
        }
    }

    /// <summary>
    /// A single conversation entry in the list, holding its character and last message.
    /// </summary>
    public class TalkLogItem : LogViewModel
    {
        [Bindable]
        public CharacterBase CharacterBase { get; set; }

        [Bindable]
        public string LastMessage
        {
            get { return LastMessageField; }
            set
            {
                if (LastMessageField != value)
                {
                    LastMessageField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(LastMessage)));
                }
            }
        }
        private string LastMessageField;

        public TalkLogItem(string characterId) : base(characterId)
        {
            this.LastMessage = "";
        }

        /// <summary>
        /// With no character id, the item uses the Character broadcast type.
        /// </summary>
        public TalkLogItem() : base(QuestNotesCommon.Message.BroadcastType.Character)
        {
            this.LastMessage = "";
        }
    }
}
