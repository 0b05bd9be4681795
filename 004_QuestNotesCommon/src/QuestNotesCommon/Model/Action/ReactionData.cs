/*
 * Describes a reaction within an action sequence, serialized through DataContract with its
 * ActionId and ReactionType. ReactionType drives IsItem and IsSkill, and those decide whether
 * GetIconExpression builds its own action icon or defers to the base. Create builds a hit against
 * the reacting character with the given effects wrapped in a skill, and SelectTarget stores the
 * target before raising the selection event in an active scene.
 */
using System;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using System.Collections.Generic;
using QuestNotesCommon.Model.Action;
using System.Runtime.Serialization;
using System.Runtime;
using QuestNotesCommon.Enums;
using System.Linq;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Model.Action
{
    [DataContract()]
    public class ReactionData : ActionDataBase
	{
		/// <summary>
		/// Four spaces here and eight in GetEffectLogIndent, so effect log lines sit one level
		/// deeper than the reaction line.
		/// </summary>
		public override string GetLogIndent()
		{
			return "    ";
		}
		
		public override string GetEffectLogIndent()
		{
			return "        ";
		}

        [DataMember()]
        public string ActionId { get; set; }

		[DataMember()]
        public ReactionType ReactionType { get; set; }


        #region 静的メソッド
        /// <summary>
        /// The same id becomes both actor and target, and HitResult is fixed to Hit. The effects
        /// are copied with ToList, so a null sequence throws.
        /// </summary>
        public static ReactionData Create(string targetCharacterId, Location location, IEnumerable<EffectData> effects)
        {
            return new ReactionData
            {
                HitResult = HitResult.Hit,
                TargetCharacterId = targetCharacterId,
                Location = location,
                CharacterId = targetCharacterId,
                ReactionType = ReactionType.None,
                EffectableData = new CharacterSkill
                {
                    Skill = new Skill
                    {
                        EffectList = effects.ToList()
                    }
                }
            };
        }
        #endregion 静的メソッド

        #region Override プロパティ
        protected override ConditionType InvalidCondition
        {
            get { return ConditionType.Reaction; }
        }
        public override bool IsItem
        {
            get
            {
                return this.ReactionType == ReactionType.Item;
            }
        }
        public override bool IsSkill
        {
            get
            {
                return this.ReactionType == ReactionType.Skill;
            }
        }
        /// <summary>
        /// Always true for reactions, unlike a value the base type leaves open.
        /// </summary>
        public override bool IsEnableSpecialHitResult { get { return true; } }
        #endregion Override プロパティ


        #region Override メソッド

        /// <summary>
        /// DataContractSerializer does not run constructors, so a deserialized instance takes
        /// ReactionType from the data rather than from this default.
        /// </summary>
        public ReactionData()
        {
            // ReactionType をデフォルトで None に設定
            this.ReactionType = QuestNotesCommon.Model.Action.ReactionType.None;
        }
        public override string GetIconExpression()
        {
            // Example: with ReactionType None, neither IsSkill nor IsItem holds, so the result is
            // "[icon:action:None]".
            if (!(this.IsSkill || this.IsItem))
            {
                return string.Format("[icon:action:{0}]", ReactionType);
            }

            return base.GetIconExpression();
        }

        /// <summary>
        /// ターゲットを選択します。
        /// </summary>
        public override void SelectTarget(string targetId, Location location)
        {
            this.TargetCharacterId = targetId;
            this.Location = location;

            // Outside an active scene the target and location are still stored, but no event is
            // raised.
            if (UserDataManager.IsActiveScene)
                OnTargetSelected(new EventArgs());
        }
        #endregion Override メソッド
	}
}
