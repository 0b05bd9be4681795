/*
 * Represents a received in-game mail whose attachment, read, protected and selection state raise
 * property-change notifications for bound views. Read marks the mail read and, if an item id is
 * attached, loads that item asynchronously; on the dispatcher it adds the item to the current
 * user's items, shows a modal notice and a log entry, and then clears the attachment.
 * Independently of that load, Read sends a read message for this mail's Id through the client.
 * UserId, User and IsSelected are not part of the data contract.
 */
using System;
using System.Runtime.Serialization;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using PhoneGapSharpCore;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.View;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// Reference tracking lets a mail and its attached CharacterItem be serialized together without
    /// duplicating shared objects.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Mail : StructuralObjectBase, IEntity, ISerializedCloneable
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string To { get; set; }

        [DataMember]
        public string From { get; set; }

        [DataMember]
        public string FromCharacterId { get; set; }

        [DataMember]
        public string Thumbnail { get; set; }

        [IgnoreDataMember]
        public string UserId { get; set; }

        [IgnoreDataMember]
        public virtual User User { get; set; }

        [DataMember]
        public string Content { get; set; }

        /// <summary>
        /// Backing field for AttachedItemId; the setter compares strings by value and raises a
        /// notification only on a real change, so assigning the same id twice raises nothing.
        /// </summary>
        private string AttachedItemIdField;
        [DataMember]
        public string AttachedItemId
        {
            get
            {
                return AttachedItemIdField;
            }
            set
            {
                if (AttachedItemIdField != value)
                {
                    AttachedItemIdField = value;
                    RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("AttachedItemId"));
                }
            }
        }

        /// <summary>
        /// Backing field for AttachedItem; its setter compares by reference, so assigning a
        /// different instance with identical contents still raises a change notification.
        /// </summary>
        private CharacterItem AttachedItemField;
        [DataMember]
        public virtual CharacterItem AttachedItem 
        {
            get
            {
                return AttachedItemField;
            }
            set
            {
                if (!object.ReferenceEquals(AttachedItemField, value))
                {
                    AttachedItemField = value;
                    RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("AttachedItem"));
                }
            }
        }

        [DataMember]
        public DateTime ReceiveDate { get; set; }

        /// <summary>
        /// Backing field for IsRead; Read sets this through the property so that views see the
        /// change.
        /// </summary>
        private bool IsReadField;
        [DataMember]
        public bool IsRead
        {
            get
            {
                return IsReadField;
            }
            set
            {
                if (IsReadField != value)
                {
                    IsReadField = value;
                    RaisePropertyChanged(Capitalize.With("IsRead"));
                }
            }
        }

        private bool IsProtectedField;
        [DataMember]
        public bool IsProtected
        {
            get
            {
                return IsProtectedField;
            }
            set
            {
                if (IsProtectedField != value)
                {
                    IsProtectedField = value;
                    RaisePropertyChanged(Capitalize.With("IsProtected"));
                }
            }
        }

        /// <summary>
        /// IsSelected has no DataMember, so under the opt-in data contract it is never serialized
        /// and exists only as local state for the view.
        /// </summary>
        private bool IsSelectedField;
        public bool IsSelected
        {
            get
            {
                return IsSelectedField;
            }
            set
            {
                if (IsSelectedField != value)
                {
                    IsSelectedField = value;
                    RaisePropertyChanged(Capitalize.With("IsSelected"));
                }
            }
        } 

        /// <summary>
        /// The read flag is set before anything else, so the UI reflects it even while the
        /// attachment is still loading.
        /// </summary>
        public void Read()
        {
            IsRead = true;
            // Mails without an attachment skip the load and go straight to sending the read
            // message.
            if (!string.IsNullOrEmpty(AttachedItemId))
            {
                // The continuation runs on the dispatcher, so collection changes, the modal notice
                // and the log view are updated on the UI thread.
                DataContainerManager.CharacterItemContainer.GetOrLoadAsync(AttachedItemId).ContinueWithOnDispatcher(p =>
                {
                    if (p.Result != null)
                    {
                        // If the user's item list is null, the item is not stored locally, but the
                        // notice and log entry are still produced.
                        if (UserDataManager.User.CharacterItem != null)
                        {
                            UserDataManager.User.CharacterItem.Add(p.Result);
                        }
                        string msg = string.Format("[{0}]を受け取りました。", p.Result.ActualName);
                        DependencyUtility.Current.ShowModalNotifyTaskAsync(msg, NotifyWindowButton.OK, NotifyWindowType.Info, null);
                        UserDataManager.MainView.LogView.AddMessage(string.Format("[{0}]が倉庫に追加されました。", p.Result.ActualName), p.Result);
                    }
                    // The attachment is cleared whether or not the load returned an item, so an id
                    // that resolves to nothing also leaves the mail without an attachment.
                    AttachedItem = null;
                    AttachedItemId = null;
                });
            }
            // This code runs right after the load is started, not after it finishes, so the read
            // message is normally sent before the attachment has been cleared.
            var message = new MailMessage();
            message.Ids.Add(Id); 
            message.MailMessageType = MailMessageType.Read;
            UserDataManager.QuestNotesClient.SendMessage(message, false);
        }
    }
}
