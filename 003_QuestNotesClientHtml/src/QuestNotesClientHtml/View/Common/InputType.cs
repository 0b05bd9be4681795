/*
 * Five named choices; the members take default values 0 through 4 in declared order.
 */
namespace QuestNotesClientHtml.View.Common
{
    /// <summary>
    /// input要素のtype属性
    /// </summary>
    public enum InputType
    {
        Text,
        Password,
        Number,
        Email,
        Url,
    }
}
