using System;
using System.Collections.Generic;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Target;
using QuestNotesCommon.Model.Target;

namespace QuestNotesCommon.Model.Action
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    using Range = QuestNotesCommon.Model.Target.Range;
    /// <summary>
    /// アクションデータのインターフェース
    /// </summary>
    public interface IActionData : IDicesData, ITargetHolder
    {
        /// <summary>
        /// Id
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// キャラクターId
        /// </summary>
        string CharacterId { get; set; }
    
        /// <summary>
        /// キャラクター
        /// </summary>
        Character Character { get; }
    
        /// <summary>
        /// 対象キャラクター
        /// </summary>
        Character TargetCharacter { get; }

        /// <summary>
        /// 再起実行が呼ばれたかどうか
        /// </summary>
        bool IsRestartCalled { get; set; }

        /// <summary>
        /// メッセージ
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// サムネイルのURI
        /// </summary>
        string ThumbnailUri { get; }

        /// <summary>
        /// 効果可能なデータ
        /// </summary>
        IEffectableData EffectableData { get; set; }

        /// <summary>
        /// 効果の一覧
        /// </summary>
        IEnumerable<EffectData> EffectList { get; }

        /// <summary>
        /// 命中結果
        /// </summary>
        HitResult HitResult { get; set; }

        /// <summary>
        /// スキルかどうか
        /// </summary>
        bool IsSkill { get; }

        /// <summary>
        /// アイテムかどうか
        /// </summary>
        bool IsItem { get; }

        /// <summary>
        /// ウィルの一覧
        /// </summary>
        List<WillType> Wills { get; set; }

        /// <summary>
        /// 対象キャラクターIdを取得する。
        /// </summary>
        /// <param name="actionData">対象アクション</param>
        /// <returns>キャラクターIdの列挙</returns>
        IEnumerable<string> GetTargetedCharacterId(IActionData actionData = null);

        /// <summary>
        /// 失敗できる行動かどうか
        /// </summary>
        /// <returns>失敗できる行動なら、true そうでなければ、false</returns>
        bool CanFail();

        /// <summary>
        /// 対象の射程を取得する。ignore-の反映はされる
        /// </summary>
        /// <returns>射程</returns>
        Range GetTargetRange();

        /// <summary>
        /// アクションの射程を取得する。ignore-の反映はされる
        /// </summary>
        /// <returns>射程</returns>
        Range GetActionRange();

        /// <summary>
        /// 未知の対象に向かっているどうかを判定する。
        /// </summary>
        /// <returns>未知の対象なら、true そうでなければ、false</returns>
        bool IsTargetUnknown();
    }
}
