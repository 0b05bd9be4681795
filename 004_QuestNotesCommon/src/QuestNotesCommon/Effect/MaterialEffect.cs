/*
 * Marks an item as a crafting material of a given series and type, and is hidden from editor
 * listings. Both settings are stored as a tag object on EffectData: DataReflect stores this
 * instance, and SetEffect copies SeriesId and MaterialType back from it. IsEffectable always
 * returns false and Run is empty, so the effect only carries data and display text. ToString loads
 * the series asynchronously and shows a placeholder until the load has finished.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Craft;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// 素材
    /// </summary>
    [Header("素材")]
    [Description("素材になることを示します。")]
    [Browsable(false)]
    public class MaterialEffect : EffectBase
    {



        /// <summary>
        /// シリーズID
        /// </summary>
        [Header("シリーズID")]
        [Description("素材の種類を設定します。")]
        public string SeriesId { get; set; }

        /// <summary>
        /// 素材の型
        /// </summary>
        [Header("種類")]
        [Description("素材タイプを設定します。")]
        public MaterialType MaterialType { get; set; }

        /// <summary>
        /// 効果が適用されるにあたって、必要となる前後の値を代入します。
        /// </summary>
        protected override void SetEffect()
        {

            // With no tag object present, SeriesId and MaterialType keep their current values.
            // Unlike the value effects, this does not call base.SetEffect.
            var effect = this.EffectData.GetTagObject<MaterialEffect>();
            if (effect != null)
            {
                this.SeriesId = effect.SeriesId;
                this.MaterialType = effect.MaterialType;
            }
        }

        /// <summary>
        /// EffectDataに反映します。
        /// </summary>
        public override void DataReflect()
        {
            // Stores the whole instance as the tag; only SeriesId and MaterialType are read back
            // by SetEffect.
            this.EffectData.SetTagObject<MaterialEffect>(this);
        }

        /// <summary>
        /// 効果を実行します。
        /// </summary>
        /// <param name="currentData"></param>
        /// <param name="actionData"></param>
        public override void Run(IActionData currentData, IActionData actionData = null)
        {
        }


        public override EditableTimingType EditableTimingType
        {
            // Reported as an action-timing effect, though IsEffectable below never lets it apply.
            get { return EditableTimingType.Action; }
        }

        /// <summary>
        /// 判定
        /// </summary>
        /// <returns></returns>
        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            // Always false, whatever characters or actions are passed.
            return false;
        }


        /// <summary>
        /// 表示用の文字列を返します。
        /// isContinue : 次の処理が自分以外である事を示す。
        /// </summary>
        /// <returns></returns>
        public override string ToString(bool isContinue)
        {
            var connector = "。";
            // With series name N and type text T, the result is "[N～]T素材。".
            var seriesTask = DataContainerManager.ItemSeriesContainer.GetOrLoadAsync(this.SeriesId);
            if (seriesTask.IsCompleted && seriesTask.Result != null)
            {
                var series = seriesTask.Result;
                var seriesName = "[" + series.Name + "～]";
                return string.Format("{0}{1}素材{2}", seriesName, this.MaterialType.GetText(), connector);



            }
            // Used when the series load is still pending or returned null; the type text is still
            // shown.
            return string.Format("[Loading...]{0}素材{1}", this.MaterialType.GetText(), connector);
        }

        /// <summary>
        /// 連鎖可能タイミングを取得します。
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {

            // No chaining from a material marker.
            return EditableTimingType.None;
        }

        /// <summary>
        /// 連鎖可能対象を指し示す文章を返します。
        /// </summary>
        /// <returns></returns>
        public override string GetChainedText()
        {
            return "";
        }

    }
}
