/*
 * A view model that adds a bindable collection of checkable characters to the shared
 * select-available-character logic. The view fills this collection after loading and reads
 * IsChecked from it to decide what to send.
 */
namespace QuestNotesClientHtml.View.Entrance.AvailableSelect
{
    using PhoneGapSharpCore;
    using PhoneGapSharpCore.Json;
    using QuestNotesClientHtml.Model;
    using QuestNotesCommon.Model.Entity;
    using QuestNotesCommon.Model.Service;
    using QuestNotesCommon.ViewModel.Entrance;
    using System.Collections.ObjectModel;

    public class AvailableSelectViewModel : SelectAvailableCharacterViewModel
    {
        #region Fields

        private ObservableCollection<Checkable<Character>> _characters;

        #endregion

        #region Properties

        [Bindable]
        public ObservableCollection<Checkable<Character>> Characters
        {
            get
            {
                return _characters;
            }

            set
            {
                // Change notification fires only when a different collection instance is assigned,
                // not when items are added.
                if (_characters != value)
                {
                    _characters = value;
                    this.RaisePropertyChanged(Capitalize.With("Characters"));
                }
            }
        }

        #endregion

        #region Constructor

        public AvailableSelectViewModel(IServiceClient client)
            : base(client)
        {
            // Starts with an empty collection so the view can Add to it without a null check.
            this.Characters = new ObservableCollection<Checkable<Character>>();
        }

        #endregion
    }
}
