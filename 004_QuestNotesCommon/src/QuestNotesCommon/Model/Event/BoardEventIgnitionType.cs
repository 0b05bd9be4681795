/*
 * Moments at which a board event fires: on load, at scene start and end, every round, on clear and
 * on game over.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Event
{
    public enum BoardEventIgnitionType
    {
        /// <summary>
        /// Load and FirstEnter are Browsable(false), while the later members are browsable.
        /// </summary>
        [Label("読み込み時(バックグラウンド)")]
        [Browsable(false)]
        Load,

        [Label("初回・読み込み時")]
        [Browsable(false)]
        FirstEnter,

        [Label("読み込み時")]
        Enter,

        [Label("アクティブシーン開始時")]
        SceneStart,

        [Label("毎ラウンド")]
        Round,

        [Label("アクティブシーン終了時")]
        SceneEnd,

        [Label("勝利時")]
        Clear,

        [Label("ゲームオーバー時")]
        GameOver,
    }
}
