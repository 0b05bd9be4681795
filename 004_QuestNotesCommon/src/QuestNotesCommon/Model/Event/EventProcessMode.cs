
/*
 * Processing modes for an event. Break aliases Suspend and Message aliases Auto.
 */
namespace QuestNotesCommon.Model.Event
{
    public enum EventProcessMode
    {
        Default,
        Skip,
        Auto,
        Suspend,

        Break = Suspend,

        Message = Auto
    }
}
