/*
 * Lets the mail view protect, unprotect or delete the mails the user has ticked, sending one
 * MailMessage per action with the ticked ids. Mails reads and writes the list held on the global
 * user, so the view and UserDataManager share one collection.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Model.Entity;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Message;

namespace QuestNotesCommon.ViewModel.Mail
{
    public class MailReaderViewModel : StructuralObjectBase
    {
        [Bindable]
        public ObservableCollection<Model.Entity.Mail> Mails
        {
            get { return UserDataManager.User.Mail; }
            set { UserDataManager.User.Mail = value; }
        }

        public void ProtectSelectedMail()
        {
            SendMailMessage(MailMessageType.Protect);
        }

        public void UnprotectSelectedMail()
        {
            SendMailMessage(MailMessageType.Unprotect);
        }

        void SendMailMessage(MailMessageType type)
        {
            // The query is deferred and is materialized into Ids before sending. An empty
            // selection still sends a message, with no ids.
            var ids = Mails.Where(p => p.IsSelected).Select(p => p.Id);

            var message = new MailMessage();
            message.MailMessageType = type;
            message.Ids = ids.ToList();
            UserDataManager.QuestNotesClient.SendMessage(message);
        }

        public void DeleteSelctedMail()
        {
            SendMailMessage(MailMessageType.Delete);

            // The selection is copied into a list first, because removing items while enumerating
            // the live query over Mails would throw.
            var targets = Mails.Where(p => p.IsSelected).ToList();

            foreach (var target in targets)Mails.Remove(target);
        }
    }
}
