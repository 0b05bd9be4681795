using System;
using System.Collections.Generic;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model;

namespace QuestNotesCommon.Interface
{
    /// <summary>
    /// 効果の格納を可能にしたデータを使用する場合の基底クラスを表す。
    /// </summary>
    public interface IEffectableData : IDetailData, ISerializedCloneable
    {
        /// <summary>
        /// SPを取得します
        /// </summary>
        int SP { get; }

        /// <summary>
        /// APを取得します
        /// </summary>
        int AP { get; }

        /// <summary>
        /// 本来のAPを取得します
        /// </summary>
        int OriginalAP { get; }
        
        /// <summary>
        /// 最小射程を取得します
        /// </summary>
        int MinRange { get; }

        /// <summary>
        /// 射程を取得します
        /// </summary>
        int Range { get; }

        /// <summary>
        /// 射程を固定するかどうかを取得します
        /// </summary>
        bool IsRangeFixed { get; }

        /// <summary>
        /// 対象の特殊設定タイプを取得します
        /// </summary>
        TargetType TargetSpecialType { get; }

        /// <summary>
        /// 効果の一覧を取得します
        /// </summary>
        List<EffectData> EffectList { get; }

        /// <summary>
        /// 効果のテキストを取得します
        /// </summary>
        string EffectText { get; }

        /// <summary>
        /// 速度
        /// </summary>
        int Speed { get; }

        /// <summary>
        /// 反映データを取得または設定する。
        /// </summary>
        RevisionData RevisionData { get; set; }

        /// <summary>
        /// 反映データをRefreshする。
        /// </summary>
        /// <param name="character">キャラクター</param>
        void RefreshRevision(QuestNotesCommon.Model.Entity.Character character);

        /// <summary>
        /// Idの基本部分を取得する。
        /// </summary>
        string GetBaseId();

        /// <summary>
        /// アクションを作成する
        /// </summary>
        /// <param name="characterId">アクションを行うCaracter</param>
        /// <param name="selected">選択後タスク</param>
        void Invoke(string characterId, Action<ActionDataBase> selected = null, ActionData targetAction = null);
    }
}
