/*
 * Empty base class for command-run contexts, whose XmlInclude attributes let XmlSerializer write
 * and read the listed subclasses through the base type.
 */
using QuestNotesCommon.Command;
using QuestNotesCommon.Utility;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Event
{
    /// <summary>
    /// コマンド実行時の情報を格納するクラス
    /// </summary>
    [XmlInclude(typeof(LoopCommandContext))]
    [XmlInclude(typeof(EventSyncCommandContext))]
    [XmlInclude(typeof(SyncedCommandContext))]
    [XmlInclude(typeof(NoneCommandContext))]
    [Bridge.Reflectable(Inherits = true)]
    public abstract class CommandContextBase
    {
    }

    /// <summary>
    /// Concrete context that carries no data.
    /// </summary>
    public class NoneCommandContext : CommandContextBase
    {
    }
}
