using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 実行中のイベントに対する操作の種類
    /// </summary>
    public enum EventOperationType
    {
        /// <summary>
        /// イベントを中止する
        /// </summary>
        [Label("中止")]
        [Description("実行中のイベントを中止します。")]
        Stop,

        /// <summary>
        /// 残りのコマンドを飛ばしてイベントを続行する
        /// </summary>
        [Label("続行")]
        [Description("イベントの残りのコマンドを飛ばし、呼び出し元のイベントを続行します。")]
        Continue,
    }
}
