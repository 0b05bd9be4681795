/*
 * Marks a trigger that carries an EffectTrigger.
 */
namespace QuestNotesCommon.Trigger
{
    public interface IEffectableTrigger
    {
        EffectTrigger EffectTrigger { get; set; }
    }

}
