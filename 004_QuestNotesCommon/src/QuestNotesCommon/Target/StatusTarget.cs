/*
 * Reorders candidate characters by one status value, Status, read through GetStatusValue. No
 * candidate is removed by the comparison; only the order changes, highest first when IsDescend is
 * set.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Event;
using System.Linq;
using System.Xml.Serialization;
using QuestNotesCommon.Model.Entity;

using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Target
{
    [Header("ステータス順位")]
    [Description("特定のステータスのボード内順位で対象候補を並び替えます。")]
    public class StatusTarget : TargetBase
    {
        public StatusTarget()
        {
            // New instances sort by current HP, highest first.
            IsDescend = true;
            Status = Statuses.CurrentHP;
        }

        [Description("降順にするか昇順にするか設定します。")]
        [Header("降順")]
        public bool IsDescend { get; set; }

        [Description("どのステータスで判定するか選択します。")]
        [Header("ステータス")]
        public Statuses Status { get; set; }

        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
            var characters = targetResult.TargetCharacterIds.Select(p => DataContainerManager.CharacterContainer.Get(p)).WithoutNull();
            // LINQ ordering is stable, so characters with equal status keep their candidate order.
            // The sorted id list replaces the old one.
            if (IsDescend)
            {
                targetResult.TargetCharacterIds = characters.OrderByDescending(p => p.GetStatusValue(Status)).Select(p => p.Id).ToList();
            }
            else
            {
                targetResult.TargetCharacterIds = characters.OrderBy(p => p.GetStatusValue(Status)).Select(p => p.Id).ToList();
            }
        }

        /// <summary>
        /// 描画メソッドです。
        /// </summary>
        public override string ToString()
        {
            if (IsDescend)
            {
                return string.Format("{0}が高い", Status.GetText());
            }
            else
            {
                return string.Format("{0}が低い", Status.GetText());
            }
        }
    }
}
