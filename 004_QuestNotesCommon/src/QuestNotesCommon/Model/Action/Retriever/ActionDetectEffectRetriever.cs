/*
 * Finds, for an action, the passive ActionDetectEffect responses of every attending character. The
 * action is optionally paired with a target action. Both public methods make the same scan: each
 * character gets a TriggerContext carrying both actions, its passive effects are walked by
 * EffectUtility.RecurrenceTriggeredAction, and only effects whose IsMatch accepts the character
 * and actions count. CreateReactions turns each match into a ReactionData. GetEffectDatas goes
 * further and resolves each match into concrete result effects through the shared base helper.
 */
using System;
using System.Collections.Generic;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Model.Action;

namespace QuestNotesCommon.Model.Action.Retriever
{
    public class ActionDetectEffectRetriever : EffectRetrieverBase
    {
        private readonly IActionData _actionData;
        private readonly IActionData _targetActionData;

        /// <summary>
        /// Leaves the target action null, and that null is passed to both TriggerContext and
        /// IsMatch.
        /// </summary>
        public ActionDetectEffectRetriever( IActionData action )
        {
            _actionData = action;
        }

        public ActionDetectEffectRetriever( IActionData action, IActionData targetAction )
        {
            _actionData = action;
            _targetActionData = targetAction;
        }

        public IEnumerable<ReactionData> CreateReactions()
        {
            var result = new List<ReactionData>();
            foreach ( var character in UserDataManager.Scene.GetAttendCharacters( false, false ) )
            {
                var triggerContext = new TriggerContext( character )
                {
                    ActionData = _actionData,
                    TargetActionData = _targetActionData,
                };
                // The callback receives the triggering effect data and its ActionDetectEffect. The
                // reaction is built from the data's chained effect, placed at the reacting
                // character's id and location.
                EffectUtility.RecurrenceTriggeredAction<ActionDetectEffect>( character.GetPassiveEffects(), ( data, effect ) =>
                    {
                        if ( effect.IsMatch( character, _actionData, _targetActionData ) )
                        {
                            var reaction = ReactionData.Create( character.Id, character.Location, data.ChainedEffect );
                            // Marked as generated so it can be told apart from actions a player
                            // chose.
                            reaction.IsGenerated = true;
                            result.Add( reaction );
                        }
                    }, triggerContext );
            }
            return result;
        }

        public IEnumerable<EffectData> GetEffectDatas()
        {
            var result = new List<EffectData>();
            foreach ( var character in UserDataManager.Scene.GetAttendCharacters( false, false ) )
            {
                var triggerContext = new TriggerContext( character )
                {
                    ActionData = _actionData,
                    TargetActionData = _targetActionData,
                };
                EffectUtility.RecurrenceTriggeredAction<ActionDetectEffect>( character.GetPassiveEffects(), ( data, effect ) =>
                {
                    if ( effect.IsMatch( character, _actionData, _targetActionData ) )
                    {
                        // Unlike CreateReactions, each match is resolved right away into result
                        // effects, so one match can add several entries.
                        IEnumerable<EffectData> datas = CreateResultEffect( data, character.Id, character.Location );
                        result.AddRange( datas );
                    }
                }, triggerContext );
            }
            return result;
        }
    }

    public abstract class EffectRetrieverBase
    {
        /// <summary>
        /// Builds a generated ActionData for the chained effect at the given character and
        /// location, then resolves it through ResultData.Create and returns only the resulting
        /// ResultEffects.
        /// </summary>
        protected IEnumerable<EffectData> CreateResultEffect( EffectData effect, string characterId, Location location )
        {
            var actionData = ActionData.Create( characterId, location, effect.ChainedEffect );
            actionData.IsGenerated = true;
            var resultData = ResultData.Create( actionData );
            return resultData.ActionData.ResultEffects;
        }
    }
}
