/*
 * Declares the game's status kinds as one enum, and uses repeatable attributes on each member to
 * attach display labels, descriptions, category tags, tutorial links and a Browsable flag. No
 * member has an explicit value, so the numbers run from None = 0 upward in declaration order, and
 * the last three names are aliases of zero. A member can carry several Category and Label
 * attributes, so one status belongs to every group it is tagged with. Labels without a key serve
 * as the short name, and keyed labels give alternative forms for other contexts.
 */
using System;
using QuestNotesCommon.Attribute;
namespace QuestNotesCommon.Enums
{
    // ステータスを示す列挙型
    public enum Statuses
    {
        /// <summary>
        /// None is the only member tagged both 基本 and エフェクト without also being a real stat. It is
        /// value 0, which it shares with the aliases Non, Empty and NoConstraint declared at the
        /// end.
        /// </summary>
        [Label("なし")]
        [Category("基本")]
        [Description("ステータスを指定しません。")]
        [Category("エフェクト")]
        None,
        /// <summary>
        /// All (value 1) has no Category, so a lookup by category will not return it; the same
        /// holds for every member from Money through Side that has no Category attribute.
        /// </summary>
        [Label("全て")]
        [Description("全てのステータスを指定します。")]
        All,
        /// <summary>
        /// The six base stats, Strength (2) through Constitution (7), are the only members with a
        /// Tutorial attribute. Each carries three labels: an unkeyed short name, a "full" form
        /// pairing the Japanese word with an abbreviation, and a "revision" form. Attribute order
        /// differs from member to member, so any reader must go by the key, not the position.
        /// </summary>
        [Category("ステータス補正")]
        [Tutorial(TutorialType.Strength)]
        [Label("筋力/STR", "full")]
        [Label("筋力")]
        [Label("筋力補正", "revision")]
        [Category("エフェクト")]
        [Category("基本")]
        [Description("筋力のステータスを指定します。")]
        Strength,
        [Label("知力/INT", "full")]
        [Label("知力")]
        [Label("知力補正", "revision")]
        [Tutorial(TutorialType.Intelligence)]
        [Category("エフェクト")]
        [Category("基本")]
        [Description("知力のステータスを指定します。")]
        [Category("ステータス補正")]
        Intelligence,
        [Label("感覚/SEN", "full")]
        [Label("感覚")]
        [Label("感覚補正", "revision")]
        [Category("エフェクト")]
        [Tutorial(TutorialType.Sense)]
        [Category("基本")]
        [Description("感覚のステータスを指定します。")]
        [Category("ステータス補正")]
        Sense,
        [Category("基本")]
        [Label("器用/DEX", "full")]
        [Category("エフェクト")]
        [Label("器用")]
        [Label("器用補正", "revision")]
        [Description("器用のステータスを指定します。")]
        [Category("ステータス補正")]
        [Tutorial(TutorialType.Dexterity)]
        Dexterity,
        [Label("敏捷/AGI", "full")]
        [Category("基本")]
        [Label("敏捷")]
        [Label("敏捷補正", "revision")]
        [Category("エフェクト")]
        [Description("敏捷のステータスを指定します。")]
        [Category("ステータス補正")]
        [Tutorial(TutorialType.Agility)]
        Agility,
        /// <summary>
        /// Constitution lists its unkeyed label last. This shows again that no member relies on the
        /// order of its Label attributes.
        /// </summary>
        [Category("基本")]
        [Category("エフェクト")]
        [Category("ステータス補正")]
        [Tutorial(TutorialType.Constitution)]
        [Label("体力/CON", "full")]
        [Label("体力補正", "revision")]
        [Description("体力のステータスを指定します。")]
        [Label("体力")]
        Constitution,
        /// <summary>
        /// Money (8) and Level (9) have only a label and a description, with no category or keyed
        /// labels.
        /// </summary>
        [Label("所持金")]
        [Description("所持金を指定します。")]
        Money,
        [Label("レベル")]
        [Description("レベルを指定します。")]
        Level,
        /// <summary>
        /// CP, HP, SP, Will and AP (10 to 14) form the pool stats tagged both ステータス補正 and エフェクト.
        /// Note their order: HP comes before AP.
        /// </summary>
        [Label("CP")]
        [Category("ステータス補正")]
        [Category("エフェクト")]
        [Description("CPを指定します。")]
        CP,
        [Description("HPを指定します。")]
        [Label("HP")]
        [Category("ステータス補正")]
        [Category("エフェクト")]
        HP,
        [Category("エフェクト")]
        [Description("SPを指定します。")]
        [Label("SP")]
        [Category("ステータス補正")]
        SP,
        [Label("Will")]
        [Category("ステータス補正")]
        [Category("エフェクト")]
        [Description("Willを指定します。")]
        Will,
        [Category("エフェクト")]
        [Description("APを指定します。")]
        [Label("AP")]
        [Category("ステータス補正")]
        AP,
        /// <summary>
        /// The Current and Damage groups list their pools as AP, HP, SP, Will, which is not the
        /// order used at 11 to 14. No fixed offset maps a pool to its current value: HP = 11 gives
        /// CurrentHP = 16, but AP = 14 gives CurrentAP = 15.
        /// </summary>
        [Label("現在AP")]
        [Description("現在のAPを指定します。")]
        CurrentAP,
        [Description("現在のHPを指定します。")]
        [Label("現在HP")]
        CurrentHP,
        [Description("現在のSPを指定します。")]
        [Label("現在SP")]
        CurrentSP,
        [Label("現在Will")]
        [Description("現在のWillを指定します。")]
        CurrentWill,
        /// <summary>
        /// DamageAP through DamageWill are 19 to 22, four after the matching Current member in each
        /// case. For example, CurrentHP = 16 and DamageHP = 20.
        /// </summary>
        [Label("減少AP")]
        [Description("APの減少値を指定します。")]
        DamageAP,
        [Label("減少HP")]
        [Description("HPの減少値を指定します。")]
        DamageHP,
        [Label("減少SP")]
        [Description("SPの減少値を指定します。")]
        DamageSP,
        [Label("減少Will")]
        [Description("WILLの減少値を指定します。")]
        DamageWill,
        /// <summary>
        /// MinRange and Range are tagged ステータス補正 and 補正 but not エフェクト, unlike Atk through Resist.
        /// MinRange has no "full" label.
        /// </summary>
        [Description("最低有効範囲を指定します。")]
        [Category("ステータス補正")]
        [Category("補正")]
        [Label("最低RANGE")]
        MinRange,
        [Description("有効範囲を指定します。")]
        [Category("ステータス補正")]
        [Category("補正")]
        [Label("範囲/RANG", "full")]
        [Label("RANGE")]
        Range,
        /// <summary>
        /// Atk through Resist (25 to 32) share the same three categories. Each has an unkeyed
        /// abbreviation label, and all except Speed also have a "full" label.
        /// </summary>
        [Category("ステータス補正")]
        [Category("エフェクト")]
        [Category("補正")]
        [Label("攻撃/ATK", "full")]
        [Label("ATK")]
        [Description("物理攻撃力を指定します。")]
        Atk,
        [Category("ステータス補正")]
        [Category("エフェクト")]
        [Category("補正")]
        [Label("魔攻/MATK", "full")]
        [Label("MATK")]
        [Description("魔法攻撃力を指定します。")]
        Matk,
        [Category("ステータス補正")]
        [Category("エフェクト")]
        [Description("命中補正を指定します。")]
        [Category("補正")]
        [Label("命中/HIT", "full")]
        [Label("HIT")]
        Hit,
        [Category("ステータス補正")]
        [Category("エフェクト")]
        [Category("補正")]
        [Label("回避/FLEE", "full")]
        [Description("回避補正を指定します。")]
        [Label("FLEE")]
        Flee,
        [Category("ステータス補正")]
        [Category("エフェクト")]
        [Category("補正")]
        [Label("防御/DEF", "full")]
        [Label("DEF")]
        [Description("物理防御力を指定します。")]
        Def,
        [Category("ステータス補正")]
        [Category("エフェクト")]
        [Category("補正")]
        [Description("魔法防御力を指定します。")]
        [Label("魔防/MDEF", "full")]
        [Label("MDEF")]
        Mdef,
        /// <summary>
        /// Speed has no "full" label, so any lookup for that key finds nothing here.
        /// </summary>
        [Category("ステータス補正")]
        [Description("速度補正を指定します。")]
        [Category("エフェクト")]
        [Category("補正")]
        [Label("SPEED")]
        Speed,
        [Category("ステータス補正")]
        [Category("エフェクト")]
        [Description("抵抗補正を指定します。")]
        [Label("抵抗/RESI", "full")]
        [Label("RESIST")]
        [Category("補正")]
        Resist,
        /// <summary>
        /// Sex (33) and Age (34) carry only a label and a description.
        /// </summary>
        [Description("性別を指定します。")]
        [Label("性別")]
        Sex,
        [Description("年齢タイプを指定します。")]
        [Label("年齢")]
        Age,
        /// <summary>
        /// The six trait members, Personality (35) through Movement (40), are tagged 特性. Besides
        /// the "full" and unkeyed labels, each has "left" and "right" labels holding a pair of
        /// opposing words for its value.
        /// </summary>
        [Category("特性")]
        [Label("性格/Personality", "full")]
        [Label("性格")]
        [Description("性格の個性値を指定します。")]
        [Label("冷静", "left")]
        [Label("快闊", "right")]
        Personality,
        [Category("特性")]
        [Label("礼儀/Courtesy", "full")]
        [Label("礼儀")]
        [Label("丁寧", "left")]
        [Label("無礼", "right")]
        [Description("礼儀の個性値を指定します。")]
        Courtesy,
        [Label("繊細/Sensibility", "full")]
        [Label("繊細")]
        [Label("繊細", "left")]
        [Label("大雑把", "right")]
        [Category("特性")]
        [Description("繊細の個性値を指定します。")]
        Sensibility,
        [Category("特性")]
        [Label("真面目/Seriously", "full")]
        [Label("真面目")]
        [Description("真面目の個性値を指定します。")]
        [Label("勤勉", "left")]
        [Label("怠惰", "right")]
        Seriously,
        /// <summary>
        /// Here the word matching the trait name sits under "right" and its opposite under "left".
        /// In Sensibility the trait word is on "left". The side differs per trait, so read the key
        /// rather than assuming which end the trait name is on.
        /// </summary>
        [Label("献身/Devotedly", "full")]
        [Label("献身")]
        [Label("献身", "right")]
        [Label("利己", "left")]
        [Category("特性")]
        [Description("献身の個性値を指定します。")]
        Devotedly,
        [Label("行動/Movement", "full")]
        [Label("行動")]
        [Label("大胆", "right")]
        [Label("慎重", "left")]
        [Description("行動の個性値を指定します。")]
        [Category("特性")]
        Movement,
        /// <summary>
        /// IsPartyMember through IsAttachedBy (41 to 44) are described as yes/no questions and have
        /// no category.
        /// </summary>
        [Description("NPCパーティーかを指定します。")]
        [Label("NPCパーティー")]
        IsPartyMember,
        [Description("オブジェクトが可視かを指定します。")]
        [Label("可視オブジェクト")]
        IsVisible,
        [Label("ローカル")]
        [Description("ローカルデータかを指定します。")]
        IsLocal,
        [Description("状態の付与者かを指定します。")]
        [Label("付与者")]
        IsAttachedBy,
        /// <summary>
        /// Type (45) and Side (46) also have no category.
        /// </summary>
        [Label("種族")]
        [Description("キャラクターの種族を指定します。")]
        Type,
        [Description("作戦の敵味方の判断するためのサイドを指定します。")]
        [Label("サイド")]
        Side,
        /// <summary>
        /// Fire (47) through BlowDef (64) come in adjacent pairs: each bonus member is followed by
        /// its Def resistance, so FireDef = Fire + 1 = 48. All eighteen carry Browsable(false)
        /// along with the categories 属性補正 and ステータス補正.
        /// </summary>
        [Category("ステータス補正")]
        [Category("属性補正")]
        [Label("火補正")]
        [Browsable(false)]
        [Description("火属性の補正ダメージを指定します。")]
        Fire,
        [Category("ステータス補正")]
        [Browsable(false)]
        [Category("属性補正")]
        [Label("火耐性")]
        [Description("火属性の耐性ダメージを指定します。")]
        FireDef,
        [Label("水補正")]
        [Browsable(false)]
        [Category("属性補正")]
        [Description("水属性の補正ダメージを指定します。")]
        [Category("ステータス補正")]
        Water,
        [Label("水耐性")]
        [Description("水属性の耐性ダメージを指定します。")]
        [Category("属性補正")]
        [Category("ステータス補正")]
        [Browsable(false)]
        WaterDef,
        [Label("風補正")]
        [Browsable(false)]
        [Description("風属性の補正ダメージを指定します。")]
        [Category("属性補正")]
        [Category("ステータス補正")]
        Wind,
        [Browsable(false)]
        [Label("風耐性")]
        [Description("風属性の耐性ダメージを指定します。")]
        [Category("属性補正")]
        [Category("ステータス補正")]
        WindDef,
        [Label("地補正")]
        [Browsable(false)]
        [Category("属性補正")]
        [Description("地属性の補正ダメージを指定します。")]
        [Category("ステータス補正")]
        Earth,
        [Label("地耐性")]
        [Description("地属性の耐性ダメージを指定します。")]
        [Browsable(false)]
        [Category("属性補正")]
        [Category("ステータス補正")]
        EarthDef,
        [Browsable(false)]
        [Label("光補正")]
        [Description("光属性の補正ダメージを指定します。")]
        [Category("ステータス補正")]
        [Category("属性補正")]
        Light,
        [Description("光属性の耐性ダメージを指定します。")]
        [Browsable(false)]
        [Category("属性補正")]
        [Category("ステータス補正")]
        [Label("光耐性")]
        LightDef,
        [Description("闇属性の補正ダメージを指定します。")]
        [Browsable(false)]
        [Category("属性補正")]
        [Category("ステータス補正")]
        [Label("闇補正")]
        Dark,
        [Description("闇属性の耐性ダメージを指定します。")]
        [Category("属性補正")]
        [Browsable(false)]
        [Category("ステータス補正")]
        [Label("闇耐性")]
        DarkDef,
        [Description("刺タイプの補正ダメージを指定します。")]
        [Category("属性補正")]
        [Browsable(false)]
        [Category("ステータス補正")]
        [Label("刺補正")]
        Sting,
        [Browsable(false)]
        [Label("刺耐性")]
        [Category("属性補正")]
        [Description("刺タイプの耐性ダメージを指定します。")]
        [Category("ステータス補正")]
        StingDef,
        [Browsable(false)]
        [Category("属性補正")]
        [Category("ステータス補正")]
        [Description("斬タイプの補正ダメージを指定します。")]
        [Label("斬補正")]
        Cut,
        [Browsable(false)]
        [Description("斬タイプの耐性ダメージを指定します。")]
        [Label("斬耐性")]
        [Category("属性補正")]
        [Category("ステータス補正")]
        CutDef,
        [Description("打タイプの補正ダメージを指定します。")]
        [Label("打補正")]
        [Category("ステータス補正")]
        [Category("属性補正")]
        [Browsable(false)]
        Blow,
        [Description("打タイプの耐性ダメージを指定します。")]
        [Label("打耐性")]
        [Browsable(false)]
        [Category("ステータス補正")]
        [Category("属性補正")]
        BlowDef,
        /// <summary>
        /// Weight (65) has no category and no keyed labels.
        /// </summary>
        [Description("重量を指定します。")]
        [Label("重量")]
        Weight,
        /// <summary>
        /// Move (66) carries the same three categories as Atk through Resist, plus both a "full"
        /// and an unkeyed label.
        /// </summary>
        [Category("ステータス補正")]
        [Description("移動力を指定します。")]
        [Category("補正")]
        [Category("エフェクト")]
        [Label("移動/MOVE", "full")]
        [Label("MOVE")]
        Move,
        /// <summary>
        /// Multi (67) is the highest value, with a label and description only.
        /// </summary>
        [Label("複数")]
        [Description("複数のステータスを指定します。")]
        Multi,

        /// <summary>
        /// Non, Empty and NoConstraint all equal None (0), so parsing any of these names yields
        /// None. When several names share a value, Enum.ToString and Enum.GetName do not guarantee
        /// which of them is returned for 0.
        /// </summary>
        Non = None,

        Empty = None,

        NoConstraint = None
    }
}
