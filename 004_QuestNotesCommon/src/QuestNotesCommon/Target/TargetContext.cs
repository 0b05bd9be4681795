using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;

namespace QuestNotesCommon.Target
{
    /// <summary>
    /// ターゲットの絞り込みに利用するデータです。
    /// </summary>
    public class TargetContext : IContext
    {
        /// <summary>
        /// 判定の主体となるキャラクターを取得または設定します。
        /// </summary>
        public Character Actor { get; set; }

        /// <summary>
        /// 対象となっているアクションを取得または設定します。
        /// </summary>
        public IActionData TargetActionData { get; set; }

        /// <summary>
        /// 実行中のアクションを取得または設定します。
        /// </summary>
        public IActionData ActionData { get; set; }

        /// <summary>
        /// 変数のスコープを持つイベント実行者を取得または設定します。
        /// </summary>
        public EventInvoker Invoker { get; set; }

        /// <summary>
        /// 実行中のエフェクトを取得または設定します。
        /// </summary>
        public EffectData EffectData { get; set; }

        /// <summary>
        /// 判定の基点となる位置を取得または設定します。
        /// キャラクターを指定した場合はそのキャラクターの位置です。
        /// </summary>
        public Location Location { get; set; }

        /// <summary>
        /// キャラクターを基点として TargetContext のインスタンスを生成します。
        /// </summary>
        /// <param name="character">判定の主体となるキャラクター</param>
        public TargetContext(Character character)
        {
            Actor = character;
            Location = character != null ? character.Location : Location.NoLocation;
        }

        /// <summary>
        /// 位置を基点として TargetContext のインスタンスを生成します。
        /// </summary>
        /// <param name="location">判定の基点となる位置</param>
        public TargetContext(Location location)
        {
            Location = location;
        }
    }
}
