/*
 * Enumerates the kinds of effect an action or trigger can apply. Each member may carry Label,
 * Description, Category or Browsable attributes from QuestNotesCommon.Attribute. The "base"
 * category covers the eleven members from None through ClearCondition. Later members have a label
 * only, no attributes, or Browsable(false). The aliases at the end reuse earlier values.
 */
using QuestNotesCommon.Attribute;
using System;

namespace QuestNotesCommon.Model.Effect
{
    /// <summary>
    /// Values are implicit by position, None = 0 and each later member one higher. Inserting or
    /// reordering a member renumbers everything after it, and the aliases follow their targets.
    /// </summary>
    public enum EffectType
    {
        [Category("base")]
        [Description("効果を指定しません。")]
        [Label("なし")]
        None,

        [Category("base")]
        [Label("ダメージ")]
        [Description("HPにダメージを与えます。")]
        Damage,

        [Label("SPダメージ")]
        [Category("base")]
        [Description("SPにダメージを与えます。")]
        DamageSP,

        [Label("APダメージ")]
        [Description("APにダメージを与えます。")]
        [Category("base")]
        DamageAP,

        [Description("Willにダメージを与えます。")]
        [Category("base")]
        [Label("Willダメージ")]
        DamageWill,

        [Category("base")]
        [Description("HPを回復します。")]
        [Label("回復")]
        Recover,

        [Label("AP回復")]
        [Category("base")]
        [Description("APを回復します。")]
        RecoverAP,

        [Label("SP回復")]
        [Category("base")]
        [Description("SPを回復します。")]
        RecoverSP,

        [Label("Will回復")]
        [Category("base")]
        [Description("Willを回復します。")]
        RecoverWill,

        [Label("状態獲得")]
        [Category("base")]
        [Description("コンディションを取得します。")]
        GetCondition,

        [Label("状態解除")]
        [Description("コンディションを消去します。")]
        [Category("base")]
        ClearCondition,

        [Label("移動")]
        Move,

        [Label("ノックバック")]
        Knockback,

        [Label("ヒッチ")]
        Hitch,

        /// <summary>
        /// GetDrop, Material, Recipe, Knockout, Freeze, Miss and RecipeItem are Browsable(false),
        /// while their values stay ordinary members.
        /// </summary>
        [Browsable(false)]
        GetDrop,

        [Label("回避")]
        Dodge,

        [Label("ダメージ軽減")]
        ReduceDamage,

        [Label("対象変更")]
        Replace,

        /// <summary>
        /// Event, Check, Trigger, Status and several later members have no Label, unlike their
        /// neighbours.
        /// </summary>
        Event,

        [Label("抵抗")]
        Resist,
        Check,
        Trigger,

        [Label("ラウンド効果")]
        Round,

        [Label("アクション時")]
        ActionDetect,

        [Label("ダイス操作")]
        Dice,

        [Label("アクション修正")]
        ActionSupport,

        [Label("カウント")]
        Count,
        [Label("エフェクト変更")]
        ChangeEffect,
        Status,
        StatusCondition,
        Target,
        Action,

        [Label("エフェクト修正")]
        Support,

        [Label("中断")]
        Interrupt,
        StatusChangeType,
        TolerantStatusChangeType,
        GetSkill,
        Deny,

        [Browsable(false)]
        Material,

        [Browsable(false)]
        Recipe,

        UseWill,

        [Browsable(false)]
        Knockout,

        [Browsable(false)]
        Freeze,

        [Browsable(false)]
        Miss,

        /// <summary>
        /// レシピ(Recipe の別名)
        /// </summary>
        [Browsable(false)]
        RecipeItem = Recipe,

        /// <summary>
        /// Recovery and Heal both equal Recover, so parsing either name gives Recover's value.
        /// ToString on that value may return any of the three names.
        /// </summary>
        Recovery = Recover,

        Heal = Recover,
    }
}
