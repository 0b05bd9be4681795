/*
 * Wraps the built-in actions and reactions as CharacterSkill objects so they go through the same
 * action-data creation as real skills. Each class stores one type value and stamps it onto the
 * data when the base class builds it. The stored type and the detail texts are excluded from XML
 * and data-contract serialization.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Model.Action
{
    public class DefaultActionEffectable : CharacterSkill, IDetailData, ISerializedCloneable, IDefaultAction
    {
        public DefaultActionEffectable(ActionType actionType)
        {
            ActionType = actionType;
        }

        [XmlIgnore, IgnoreDataMember]
        public ActionType ActionType { get; private set; }

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.TextRight => "";

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.TypeText => "基本アクション";

        protected override ActionDataBase CreateAction(string characterId, bool isReaction)
        {
            // The base must return an ActionData for this to work, since the as-cast gives null
            // for any other type.
            var data = base.CreateAction(characterId, isReaction) as ActionData;
            data.ActionType = ActionType;
            return data;
        }
    }

    public class DefaultReactionEffectable : CharacterSkill, IDetailData, ISerializedCloneable, IDefaultAction
    {
        public DefaultReactionEffectable(ReactionType reactionType)
        {
            ReactionType = reactionType;
        }

        [XmlIgnore, IgnoreDataMember]
        public ReactionType ReactionType { get; private set; }

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.TextRight => "";

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.TypeText => "基本リアクション";

        protected override ActionDataBase CreateAction(string characterId, bool isReaction)
        {
            // Same pattern as the action class, except the base result must be a ReactionData to
            // receive the ReactionType.
            var data = base.CreateAction(characterId, isReaction) as ReactionData;
            data.ReactionType = ReactionType;
            return data;
        }
    }
}
