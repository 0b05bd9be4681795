/*
 * Holds a recipe's ingredient data as an effect that is marked not browsable and does nothing when
 * run. DataReflect writes the RecipeData into the tag and SetEffect restores it, while the
 * RecipeData's own ToString supplies the effect text. Returning a timing of None disables chaining
 * after it.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Craft;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Effect
{
    [Description("製造の必要素材を設定します。")]
    [Browsable(false)]
    [Header("レシピ")]
    public class RecipeEffect : EffectBase
    {
        //================================================================================
        // プロパティ
        //================================================================================

        
        [Header("状態")]
        [Description("取得する状態の内容を設定します。")]
        public RecipeData RecipeData { get; set; }

        protected override void SetEffect()
        {
            var recipeData = EffectData.GetTagObject<RecipeData>();
            // A missing tag object keeps the current RecipeData.
            if (recipeData != null)
            {
                RecipeData = recipeData;
            }
        }

        public override void DataReflect()
        {
            // RecipeData may be null here; it is handed to SetTagObject as is.
            EffectData.SetTagObject<RecipeData>(RecipeData);
        }
        //================================================================================
        // テキスト関連
        //================================================================================
        public override string ToString(bool isContinue)
        {
            // With no recipe set, the text is empty.
            if (RecipeData == null)
            {
                return "";
            }
            return RecipeData.ToString();
        }

        //================================================================================
        // イベント関連
        //================================================================================
        public override EditableTimingType GetChainedEditableTimingType(Enums.EditableTimingType current)
        {
            // Nothing can be chained after a recipe.
            return EditableTimingType.None;
        }
        //================================================================================
        // アクション関連
        //================================================================================
        public override void Run(IActionData currentData, IActionData actionData = null)
        {
             
        }
    }


}
