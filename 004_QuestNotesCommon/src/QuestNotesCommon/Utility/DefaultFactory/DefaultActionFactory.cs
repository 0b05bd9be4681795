/*
 * Builds the built-in skills behind the standard actions and reactions, and wraps them as
 * effectable data for action records. CreateActionData and CreateReacionData make a record for a
 * character and attach a default from GetDefaultAction or GetDefaultReaction. Those two pick one
 * of the skill builders by enum value. Each builder creates a new Skill, so callers can edit the
 * result without affecting other callers. The builders that set a thumbnail read
 * DependencyUtility.Current, which must be available when they run. GetDefaultSkill looks up
 * defaults by id, and the first-aid skill is the only one registered there.
 */
using System.Collections.Generic;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Effect.ValueModifier;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Utility.DefaultFactory
{
    /// <summary>
    /// デフォルトアクション、スキルなどのファクトリです。
    /// </summary>
    public static class DefaultActionFactory
    {
        /// <summary>
        /// character must not be null, because its Id is read. The default effectable is chosen
        /// from the type just stored, so the record's type and its default always agree.
        /// </summary>
        public static ActionData CreateActionData(ActionType type, Character character)
        {
            ActionData actionData = new ActionData()
                                        {
                                            ActionType = type,
                                            CharacterId = character.Id
                                        };

            actionData.EffectableData = GetDefaultAction(actionData.ActionType);

            return actionData;
        }

        /// <summary>
        /// Follows the same flow as CreateActionData, but for reactions and through
        /// GetDefaultReaction.
        /// </summary>
        public static ReactionData CreateReacionData(ReactionType type, Character character)
        {
            ReactionData actionData = new ReactionData()
            {
                ReactionType = type,
                CharacterId = character.Id
            };

            actionData.EffectableData = GetDefaultReaction(actionData.ReactionType);

            return actionData;
        }


        /// <summary>
        /// Dispatches on the runtime type of the record, and any other subclass of ActionDataBase
        /// gets null. The cast records yield enum values, so these calls go to the enum overloads
        /// rather than back into this method.
        /// </summary>
        public static IEffectableData GetDefaultAction(ActionDataBase action)
        {
            if (action is ActionData)
            {
                return GetDefaultAction((action as ActionData).ActionType);
            }
            else if (action is ReactionData)
            {
                return GetDefaultReaction((action as ReactionData).ReactionType);
            }

            return null;
        }

        /// <summary>
        /// Action types with no branch below leave the Skill of DefaultActionEffectable as its
        /// constructor set it.
        /// </summary>
        public static IEffectableData GetDefaultAction(ActionType action)
        {
            DefaultActionEffectable defaultAction = new DefaultActionEffectable(action);
            
            if (action == ActionType.Action)
            {
                defaultAction.Skill = GetActionAction();
            }
            else if (action == ActionType.FirstAid)
            {
            defaultAction.Skill = GetFirstAidAction();
            }
            else if (action == ActionType.Attack)
            {
                defaultAction.Skill = GetAttackAction();
            }
            else if (action == ActionType.Item)
            {
                defaultAction.Skill = GetItemAction();
            }
            else if (action == ActionType.Move)
            {
                defaultAction.Skill = GetMoveAction();
            }
            else if (action == ActionType.Wait)
            {
                defaultAction.Skill = GetWaitAction();
            }
            else if (action == ActionType.Skill)
            {
                defaultAction.Skill = GetSkillAction();
            }
            else if (action == ActionType.None)
            {
                defaultAction.Skill = GetNoneAction();
            }

            return defaultAction;
        }


        /// <summary>
        /// None is tested on its own before the chain. None matches none of the later cases, so the
        /// result is the same as if it were part of the chain. Reaction types with no branch keep
        /// the Skill the constructor set.
        /// </summary>
        public static IEffectableData GetDefaultReaction(ReactionType reaction)
        {
            DefaultReactionEffectable defaultReaction = new DefaultReactionEffectable(reaction);

            if (reaction == ReactionType.None) {
                defaultReaction.Skill = GetNoneAction();
            }

            if (reaction == ReactionType.Dodge)
            {
                defaultReaction.Skill = GetDodgeSkill();
            }
            else if (reaction == ReactionType.Block)
            {
                defaultReaction.Skill = GetBlockAction();
            }
            else if (reaction == ReactionType.Resist)
            {
                defaultReaction.Skill = GetResistSkill();
            }
            else if (reaction == ReactionType.Skill)
            {
                // Skill reactions get the same name-only placeholder that Skill actions get.
                defaultReaction.Skill = GetSkillAction();
            }
            

            return defaultReaction;
        }

        /// <summary>
        /// A reaction that costs 1 AP and has a single self-targeted, non-dodgeable effect tied to
        /// the Resist status.
        /// </summary>
        public static Skill GetResistSkill()
        {
            Skill skill = new Skill();

            skill.AP = 1;

            skill.ThumbnailUrl =
                DependencyUtility.Current.GetResourcePath("Image/Board/resist.png");

            skill.Name = "抵抗";

            skill.SkillType = SkillType.None;
            skill.SkillTimingType = SkillTimingType.Reaction;

            skill.Description = "精神を集中し抵抗を試みる。";

            EffectData effectDataResist = new EffectData();
            effectDataResist.IsDodgeable = false;
            effectDataResist.DependencyStatus = Statuses.Resist;
            effectDataResist.ClientEffectType = EffectType.Resist;
            effectDataResist.Index = 1;


            List<EffectData> effects = new List<EffectData>();

            effects.Add(effectDataResist);

            skill.EffectList = effects;

            skill.TargetSpecialType = TargetType.Own;
            skill.IsRangeFixed = true;

            // The doubled backslash in the C# literal produces a backslash followed by n, not a
            // newline. The other EffectText values use the same form.
            skill.EffectText = "\\nは抵抗しようとした。";

            return skill;
        }


        /// <summary>
        /// Built the same way as GetResistSkill, except that the effect depends on Flee and uses
        /// the Dodge client effect.
        /// </summary>
        public static Skill GetDodgeSkill()
        {
            Skill skill = new Skill();

            skill.AP = 1;

            skill.ThumbnailUrl =
                DependencyUtility.Current.GetResourcePath("Image/Board/dodge.png");

            skill.Name = "回避";

            skill.Description = "身をかわして攻撃を避ける。";

            skill.SkillType = SkillType.None;
            skill.SkillTimingType = SkillTimingType.Reaction;

            


            EffectData effectDataResist = new EffectData();
            effectDataResist.IsDodgeable = false;
            effectDataResist.DependencyStatus = Statuses.Flee;
            effectDataResist.ClientEffectType = EffectType.Dodge;
            effectDataResist.Index = 1;


            List<EffectData> effects = new List<EffectData>();

            effects.Add(effectDataResist);

            skill.EffectList = effects;

            skill.TargetSpecialType = TargetType.Own;
            skill.IsRangeFixed = true;

            skill.EffectText = "\\nは回避しようとした。";

            

            return skill;
        }

        /// <summary>
        /// Costs 2 AP and holds two damage-reduction effects, both scaled by HalfStatusBonus: one
        /// reduces Atk damage using Def, the other reduces Matk damage using Mdef.
        /// </summary>
        public static Skill GetBlockAction()
        {
            Skill skill = new Skill();

            skill.AP = 2;

            skill.ThumbnailUrl =
                DependencyUtility.Current.GetResourcePath("Image/Board/block.png");


            skill.Name = "防御";

            skill.Description = "敵の攻撃を防ぐ。";

            skill.SkillType = SkillType.None;

            skill.SkillTimingType = SkillTimingType.Reaction;



            List<EffectData> effects = new List<EffectData>();


            // The effect is obtained from a new EffectData and cast with as. If GetEffect returned
            // some other type, the cast would give null and the next line would throw. DataReflect
            // is called after all settings and before EffectData is read, so keep that order when
            // adding settings.
            ReduceDamageEffect effectPhysical =
                (new EffectData()
                     {
                         IsDodgeable = false,
                         ClientEffectType = EffectType.ReduceDamage,
                         Index = 1,
                     })
                    .GetEffect() as ReduceDamageEffect;

            effectPhysical.ReduceType = ReduceDamageType.Atk;

            effectPhysical.ValueModifier = new RateValueModifier()
                                               {
                                                   RateValuModifierType = RateValuModifierType.HalfStatusBonus,
                                               };

            effectPhysical.DependencyStatus = Statuses.Def;


            effectPhysical.DataReflect();


            effects.Add(effectPhysical.EffectData);


            // Repeats the steps of the physical effect with the magical stats. Both effects carry
            // Index 1.
            ReduceDamageEffect effectMagical =
               (new EffectData()
               {
                   IsDodgeable = false,
                   ClientEffectType = EffectType.ReduceDamage,
                   Index = 1,
               })
                   .GetEffect() as ReduceDamageEffect;

            effectMagical.ReduceType = ReduceDamageType.Matk;

            effectMagical.ValueModifier = new RateValueModifier()
            {
                RateValuModifierType = RateValuModifierType.HalfStatusBonus,
            };

            effectMagical.DependencyStatus = Statuses.Mdef;

            effectMagical.DataReflect();


            effects.Add(effectMagical.EffectData);

            


            skill.EffectList = effects;

            skill.IsRangeFixed = true;

            skill.TargetSpecialType = TargetType.Own;

            skill.EffectText = "\\nは防御した。";

            return skill;
        }

        /// <summary>
        /// A self-targeted action costing 1 AP. No EffectList is assigned, so it keeps whatever the
        /// Skill constructor sets.
        /// </summary>
        public static Skill GetWaitAction()
        {
            Skill skill = new Skill();

            skill.ThumbnailUrl =
               DependencyUtility.Current.GetResourcePath("Image/Board/timeg.png");


            skill.Name = "待機";

            skill.SkillType = SkillType.None;

            skill.SkillTimingType = SkillTimingType.Action;


            skill.AP = 1;

            skill.TargetSpecialType = TargetType.Own;
            skill.IsRangeFixed = true;

            skill.EffectText = "\\nは待機した。";

            skill.Description = "行動せずに様子を見る。";

            return skill;
        }

        /// <summary>
        /// At 6 AP this is the most expensive default. Its range is fixed at 1, and unlike the
        /// others it sets no EffectText, no Index and no DependencyStatus.
        /// </summary>
        public static Skill GetActionAction()
        {
            Skill skill = new Skill();

            skill.ThumbnailUrl =
                DependencyUtility.Current.GetResourcePath("Image/Board/action.png");


            skill.Name = "アクション";
            skill.Description = "対象物への行動を試みる。";

            skill.SkillType = SkillType.None;

            skill.SkillTimingType = SkillTimingType.Action;


            skill.AP = 6;

            EffectData effectData = new EffectData();
            effectData.IsDodgeable = false;
            effectData.ClientEffectType = EffectType.Action;


            List<EffectData> effects = new List<EffectData>()
            {
                effectData
            };


            skill.EffectList = effects;

            skill.IsRangeFixed = true;
            skill.Range = 1;

            return skill;
        }

        /// <summary>
        /// Costs 4 AP, and its effect is the only one built in this class with IsDodgeable true.
        /// Range is 0, and IsRangeFixed is left as the constructor sets it.
        /// </summary>
        public static Skill GetAttackAction()
        {
            Skill skill = new Skill();

            skill.ThumbnailUrl =
                DependencyUtility.Current.GetResourcePath("Image/Board/battack.png");


            skill.Name = "攻撃";
            skill.Description = "武器を使って攻撃を行う。";

            skill.SkillType = SkillType.None;

            skill.SkillTimingType = SkillTimingType.Action;


            skill.AP = 4;

            EffectData effectData = new EffectData();
            effectData.IsDodgeable = true;
            effectData.DependencyStatus = Statuses.Atk;

            effectData.ClientEffectType = EffectType.Damage;
            effectData.Index = 1;

            List<EffectData> effects = new List<EffectData>()
            {
                effectData
            };


            skill.EffectList = effects;

            skill.Range = 0;
            skill.EffectText = "\\nは攻撃した。";

            return skill;
        }


        /// <summary>
        /// Costs 3 AP with range fixed at 0, and its Move effect depends on the Move status.
        /// </summary>
        public static Skill GetMoveAction()
        {
            Skill skill = new Skill();

            skill.ThumbnailUrl =
                DependencyUtility.Current.GetResourcePath("Image/Board/bmove.png");


            skill.Name = "移動";
            skill.Description = "自分の位置を変更する。";

            skill.SkillType = SkillType.None;

            skill.SkillTimingType = SkillTimingType.Action;


            skill.AP = 3;
            skill.Range = 0;
            skill.IsRangeFixed = true;


            EffectData effectData = new EffectData();
            effectData.IsDodgeable = false;
            effectData.ClientEffectType = EffectType.Move;
            effectData.DependencyStatus = Statuses.Move;

            List<EffectData> effects = new List<EffectData>()
            {
                effectData
            };


            skill.EffectList = effects;

            skill.EffectText = "\\nは移動した。";

            return skill;
        }


    

        /// <summary>
        /// A name-only placeholder that sets no AP, thumbnail or effects, so the Skill defaults
        /// apply. GetSkillAction is built the same way.
        /// </summary>
        public static Skill GetItemAction()
        {
            Skill skill = new Skill();
            skill.Name = "アイテム";

            return skill;
        }

        /// <summary>
        /// A name-only skill with Range 100, used for both ActionType.None and ReactionType.None.
        /// </summary>
        public static Skill GetNoneAction()
        {
            Skill skill = new Skill();
            skill.Range = 100;
            skill.Name = "なし";

            return skill;
        }

        /// <summary>
        /// Every GetDefaultSkill call rebuilds this list from scratch, so afterwards it holds only
        /// the first-aid skill created by the latest call.
        /// </summary>
        internal static List<Skill> DefaultSkills { get; set; }

        public static Skill GetSkillAction()
        {
            Skill skill = new Skill();
            skill.Name = "スキル";

            return skill;
        }


        /// <summary>
        /// 応急手当スキルを作成します。
        /// </summary>
        /// <returns></returns>
        public static Skill GetFirstAidAction()
        {
            Skill skill = new Skill();

            skill.ThumbnailUrl =
                DependencyUtility.Current.GetResourcePath("Image/Board/firstaid.png");


            // This is the only builder here that sets an Id, and this fixed id is what
            // GetDefaultSkill can find.
            skill.Id = "default:713405E2-5368-481B-B4B2-2DD3E9B7A7C4";

            skill.Name = "応急手当";
            skill.Description = "簡易的な救急手当を行う。";

            skill.SkillType = SkillType.None;

            skill.SkillTimingType = SkillTimingType.Action;


            // AP is taken from Skill.NonActiveSkillAP rather than from a literal.
            skill.AP = Skill.NonActiveSkillAP;

            // A single non-dodgeable ClearCondition effect with the tag knockout and ValueInt 1,
            // aimed at a target within a fixed range of 1.
            EffectData effectData = new EffectData();
            effectData.IsDodgeable = false;
            effectData.ClientEffectType = EffectType.ClearCondition;
            effectData.Tag = "knockout";
            effectData.ValueInt = 1;
            
            List<EffectData> effects = new List<EffectData>()
            {
                effectData
            };


            skill.EffectList = effects;

            skill.IsRangeFixed = true;
            skill.Range = 1;

            skill.Description = "";


            // Contains a literal backslash-n sequence and a literal backslash-t sequence, written
            // in the same escaped form as the other effect texts.
            skill.EffectText = "\\nは\\tを応急手当した。";


            return skill;
        }

        /// <summary>
        /// Each call builds a new list containing a new first-aid skill, then searches that list by
        /// id. Find here takes a string, so it resolves to an extension method from the imported
        /// namespaces, not to List&lt;T&gt;.Find, which takes a predicate.
        /// </summary>
        public static Skill GetDefaultSkill(string id) {
            DefaultSkills = new List<Skill>();
            DefaultSkills.Add(GetFirstAidAction());
            return DefaultSkills.Find(id);
        }
    }
}
