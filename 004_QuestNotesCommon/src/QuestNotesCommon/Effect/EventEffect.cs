/*
 * Stores event settings in an effect's tag and fires the event when the effect is shown. SetEffect
 * and DataReflect move an EventInvokerFactoryData between the property and EffectData's tag. Run
 * only marks the effect as applied. EventEffectConsumer then builds an EventInvoker for the acting
 * character from that data and hands it to the event manager as a personal event.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Extend;
using Bridge;
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Model;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// 対象にイベントを起こします。
    /// </summary>
    [Description("イベントを起こします。")]
    [Header("イベント")]
    public class EventEffect
        : EffectBase
    {
        [Header("イベント情報")]
        [Description("実行するイベントの情報を設定します。")]
        public EventInvokerFactoryData EventInvokerFactoryData
        {
            get;
            set;
        }

        /// <summary>
        /// When the tag holds no EventInvokerFactoryData, the existing property value is left in
        /// place.
        /// </summary>
        protected override void SetEffect()
        {
            var data = EffectData.GetTagObject<EventInvokerFactoryData>();
            if(data != null)
            {
                EventInvokerFactoryData = data;
            }
        }

        public override void DataReflect()
        {
            EffectData.SetTagObject(EventInvokerFactoryData);
        }

        /// <summary>
        /// The event is not started here; ActualValue 1 only records that the effect took place,
        /// and the consumer does the invoking.
        /// </summary>
        public override void Run(IActionData currentData, IActionData action = null)
        {
            EffectData.ActualValue = 1;
        }

        public override string ToString(bool isContinue)
        {
            // The settings may not have been loaded yet, so they are deserialized straight from
            // the tag text on first use.
            if(EventInvokerFactoryData == null && !string.IsNullOrEmpty(EffectData.Tag))
            {
                EventInvokerFactoryData = EffectData.Tag.Deserialize<EventInvokerFactoryData>();
            }

            // A non-empty Text in the settings replaces the generated description entirely.
            if (EventInvokerFactoryData != null && !string.IsNullOrEmpty(EventInvokerFactoryData.Text))
            {
                return EventInvokerFactoryData.Text;
            }

            string joinText = "む。";
            // isContinue picks the connective ending, so this sentence can chain into the next
            // effect's text.
            if (isContinue)
            {
                joinText = "み、";
            }

            return string.Format(
                "イベントを読込{0}",
                joinText
            );
        }

        /// <summary>
        /// This effect never passes an editable timing on to chained effects.
        /// </summary>
        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            return EditableTimingType.None;
        }
    }

    [Bridge.Reflectable(Inherits=true)]
    public class EventInvokerFactoryData
    {
        public string EventIdOrUrl
        {
            get;
            set;
        }

        public string ScenarioId
        {
            get;
            set;
        }

        public string Text
        {
            get;
            set;
        }

        public string Argument
        {
            get;
            set;
        }

        /// <summary>
        /// The same character id is used for both actor and invoker. ScenarioId is copied only when
        /// non-empty, so the invoker's own default stays otherwise. IsRequireEndNotify is always
        /// set to true.
        /// </summary>
        public EventInvoker Create(string characterId)
        {
            var result = new EventInvoker();
            result.ActorCharacterId = characterId;
            result.InvokerCharacterId = characterId;
            result.Argument = Argument;
            result.EventIdOrUrl = EventIdOrUrl;
            if(!string.IsNullOrEmpty(ScenarioId))
            {
                result.ScenarioId = ScenarioId;
            }
            result.IsRequireEndNotify = true;
            return result;
        }
    }

    [ConsumerType(typeof(EventEffect))]
    public class EventEffectConsumer : EffectConsumerBase<EventEffect>
    {
        /// <summary>
        /// With no settings the method returns null instead of a task, and no event is invoked.
        /// </summary>
        public override Task<bool> ShowEffect(Character character, Character targetCharacter)
        {
            if (Effect.EventInvokerFactoryData != null)
            {
                var eventInvoker = Effect.EventInvokerFactoryData.Create(character.Id);
                return UserDataManager.EventManager.InvokePersonalEvent(eventInvoker);
            }
            return null;
        }
    }
}
