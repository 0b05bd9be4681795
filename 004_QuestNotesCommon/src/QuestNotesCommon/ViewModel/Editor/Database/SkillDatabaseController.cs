/*
 * Connects the editor's skill database view to the shared server store and to the scenario's own
 * skills. Server adds first store the skill in the skill container and update scenario entries
 * whose SkillId matches, then send a serialized Add message and hand back a task completed by the
 * reply. Local adds update entries whose LocalSourceId matches and send a message only when
 * another player's character is in the scene. Queries keep only sharable skills, search by Name
 * and group by the SkillTimingType's label.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Utility;
using QuestNotesCommon.ViewModel.Editor.Database;
using Simple.OData.Client;

namespace QuestNotesCommon.ViewModel.Editor.Database
{
    public class SkillDatabaseController : DatabaseControllerBase<Skill>
    {
        public SkillDatabaseController()
        {
            
        }
        public override IEnumerable<IDetailData> LoadLocal()
        {
            return UserDataManager.ScenarioData.Skills;
        }

        public override void Delete(IDetailData source)
        {
            SendDeleteMessage(source, DatabaseMessageType.Skill);
        }
        public override void DeleteLocal(IDetailData source)
        {
            var data = source as Skill;
            // Removes the first scenario skill with the same Id; when none matches nothing
            // changes.
            var skill = UserDataManager.ScenarioData.Skills.Where(p => p.Id == data.Id).FirstOrDefault();
            if (skill != null)
                UserDataManager.ScenarioData.Skills.Remove(skill);
        }

        #region privateメソッド

        protected override Task<Skill> AddServerData(Skill source)
        {
            // Container and scenario are updated before sending, so local copies change without
            // waiting for the server's reply.
            DataContainer.DataContainerManager.SkillContainer.Set(source);

            //自分のCharacterSkillにも適応させる
            UserDataManager.ScenarioData.UpdateSkill(source, p => p.SkillId == source.Id);
            
            var message = CreateDatabaseMessage(source);
            message.IsLocal = false;

            var taskSource = new TaskCompletionSource<Skill>();
            UserDataManager.QuestNotesClient.SendReplyMessage(message, (Skill skill) =>
            {
                taskSource.SetResult(skill);
            });
            return taskSource.Task;
        }
        protected override void AddLocalData(Skill source)
        {
            UserDataManager.ScenarioData.UpdateSkill(source, p => p.LocalSourceId == source.Id);

            if (UserDataManager.Scene.HasOtherPlayerCharacter())
            {
                var message = CreateDatabaseMessage(source);
                // The message differs from the server add only by IsLocal being true, and it is
                // sent without a reply callback.
                message.IsLocal = true;

                UserDataManager.QuestNotesClient.SendReplyMessage(message);
            }
        }

        private DatabaseMessage CreateDatabaseMessage(Skill source)
        {
            var message = new DatabaseMessage()
            {
                DataOperation = DataOperations.Add,
                DatabaseMessageType = DatabaseMessageType.Skill,
            };
            var serializedData = SerializeUtility.Serialize(source);
            message.SerializedData = serializedData;
            message.Id = source.Id;

            return message;
        }

     


        #endregion

        protected override IClientWithCommand FilterBasic(IClientWithCommand<Skill> query)
        {
            return query.FilterDeepEqual(Capitalize.With("IsSharable"), true);
        }

        protected override IClientWithCommand FilterSearch(IClientWithCommand<Skill> query, string word)
        {
            // A null or empty word returns the query unfiltered.
            if (!string.IsNullOrEmpty(word))
                return query.FilterContains(Capitalize.With("Name"), word);
            return query;
        }
        public override string Name
        {
            get { return "Skill Database"; }

        }
        public override string GetGroupKey(IDetailData source)
        {
            return LabelAttribute.GetText((source as Skill).SkillTimingType);
        }
    }
}
