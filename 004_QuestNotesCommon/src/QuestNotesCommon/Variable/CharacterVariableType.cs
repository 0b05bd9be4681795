namespace QuestNotesCommon.Variable
{
    /// <summary>
    /// キャラクターのパラメータ定義
    /// </summary>
    public enum CharacterVariableType
    {
        /// <summary>
        /// 年齢
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Enum, typeof(Enums.AgeType))]
        [Attribute.Label("年齢")]
        [Attribute.Description("年齢タイプを指定します。")]
        Age = 0,

        /// <summary>
        /// 敏捷
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("敏捷")]
        [Attribute.Description("敏捷のステータスを指定します。")]
        Agility,

        /// <summary>
        /// AP
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("AP")]
        [Attribute.Description("APを指定します。")]
        AP,

        /// <summary>
        /// 物理攻撃ダイス
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Atkダイス")]
        [Attribute.Description("物理攻撃力のダイス補正を指定します。")]
        AtkDice,

        /// <summary>
        /// 物理攻撃
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Atk")]
        [Attribute.Description("物理攻撃力を指定します。")]
        Atk,

        /// <summary>
        /// コンディション
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Collection)]
        [Attribute.Label("コンディション")]
        [Attribute.Description("コンディションのIDの配列を指定します。")]
        Condition,

        /// <summary>
        /// カウントコンディション
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("カウント数")]
        [Attribute.Description("カウント数を指定します。")]
        CountCondition,

        /// <summary>
        /// 体力
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("体力")]
        [Attribute.Description("体力のステータスを指定します。")]
        Constitution,

        /// <summary>
        /// 礼儀
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("礼儀")]
        [Attribute.Description("礼儀の個性値を指定します。")]
        Courtesy,

        /// <summary>
        /// CP
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("CP")]
        [Attribute.Description("CPを指定します。")]
        CP,

        /// <summary>
        /// 作者
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("作者")]
        [Attribute.Description("作者名を指定します。")]
        Creator,

        /// <summary>
        /// 現在AP
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("現在AP")]
        [Attribute.Description("現在のAPを指定します。")]
        CurrentAP,

        /// <summary>
        /// 現在HP
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("現在HP")]
        [Attribute.Description("現在のHPを指定します。")]
        CurrentHP,

        /// <summary>
        /// 現在SP
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("現在SP")]
        [Attribute.Description("現在のSPを指定します。")]
        CurrentSP,

        /// <summary>
        /// 現在Will
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("現在Will")]
        [Attribute.Description("現在のWillを指定します。")]
        CurrentWill,

        /// <summary>
        /// AP減少値
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("減少AP")]
        [Attribute.Description("AP減少値を指定します。")]
        DamageAP,

        /// <summary>
        /// HP減少値
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("減少HP")]
        [Attribute.Description("HP減少値を指定します。")]
        DamageHP,

        /// <summary>
        /// SP減少値
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("減少SP")]
        [Attribute.Description("SP減少値を指定します。")]
        DamageSP,

        /// <summary>
        /// Will減少値
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("減少Will")]
        [Attribute.Description("Will減少値を指定します。")]
        DamageWill,

        /// <summary>
        /// 利用可能Will
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("利用可能Will")]
        [Attribute.Description("Willの利用可能回数を指定します。")]
        RemainWill,

        /// <summary>
        /// 消費Will
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("消費Will")]
        [Attribute.Description("消費したWillの回数を指定します。")]
        UsedWill,

        /// <summary>
        /// デフェンス
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Def")]
        [Attribute.Description("物理防御力を指定します。")]
        Def,

        /// <summary>
        /// 説明文
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("説明文")]
        [Attribute.Description("物理防御力を指定します。")]
        Description,

        /// <summary>
        /// 献身
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("献身")]
        [Attribute.Description("献身の個性値を指定します。")]
        Devotedly,

        /// <summary>
        /// 器用
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("器用")]
        [Attribute.Description("器用のステータスを指定します。")]
        Dexterity,

        /// <summary>
        /// 左手装備
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("左手装備")]
        [Attribute.Description("左手に装備しているアイテムIDを指定します。")]
        EquipLeft,

        /// <summary>
        /// 胴部装備
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("胴部装備")]
        [Attribute.Description("胴部に装備しているアイテムIDを指定します。")]
        EquipProtective,

        /// <summary>
        /// 頭部装備
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("頭部装備")]
        [Attribute.Description("頭部に装備しているアイテムIDを指定します。")]
        EquipProtective2,

        /// <summary>
        /// 足部装備
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("足部装備")]
        [Attribute.Description("足部に装備しているアイテムIDを指定します。")]
        EquipProtective3,

        /// <summary>
        /// 右手装備
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("右手装備")]
        [Attribute.Description("右手に装備しているアイテムIDを指定します。")]
        EquipRight,

        /// <summary>
        /// アクセサリー
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("アクセサリー")]
        [Attribute.Description("アクセサリーに装備しているアイテムIDを指定します。")]
        EquipSub,

        /// <summary>
        /// アクセサリー
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("アクセサリー")]
        [Attribute.Description("アクセサリーに装備しているアイテムIDを指定します。")]
        EquipSub2,

        /// <summary>
        /// アクセサリー
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("アクセサリー")]
        [Attribute.Description("アクセサリーに装備しているアイテムIDを指定します。")]
        EquipSub3,

        /// <summary>
        /// 経験値
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("経験点")]
        [Attribute.Description("経験点を指定します。")]
        Experience,

        /// <summary>
        /// アイコン
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("アイコン")]
        [Attribute.Description("アイコンのURLを指定します。")]
        FaceImage,

        /// <summary>
        /// Flee
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Flee")]
        [Attribute.Description("回避補正を指定します。")]
        Flee,

        /// <summary>
        /// Fleeダイス
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Fleeダイス")]
        [Attribute.Description("回避補正のダイスを指定します。")]
        FleeDice,

        /// <summary>
        /// Hit
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Hit")]
        [Attribute.Description("命中補正を指定します。")]
        Hit,

        /// <summary>
        /// Hitダイス
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Hitダイス")]
        [Attribute.Description("命中補正のダイス補正を指定します。")]
        HitDice,

        /// <summary>
        /// HP
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("HP")]
        [Attribute.Description("HPを指定します。")]
        HP,

        /// <summary>
        /// Id
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("ID")]
        [Attribute.Description("キャラクターのIDを指定します。")]
        Id,

        /// <summary>
        /// キャラクターのベースID
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("ベースID")]
        [Attribute.Description("キャラクターのベースIDを指定します。")]
        BaseId,

        /// <summary>
        /// Illust
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("イラストレーター")]
        [Attribute.Description("イラストレーター名を指定します。")]
        Illustrator,

        /// <summary>
        /// イラスト
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("イラスト")]
        [Attribute.Description("イラストのURLを指定します。")]
        Image,

        /// <summary>
        /// 知力
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("知力")]
        [Attribute.Description("知力のステータスを指定します。")]
        Intelligence,

        /// <summary>
        /// Level
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("レベル")]
        [Attribute.Description("レベルを指定します。")]
        Level,

        /// <summary>
        /// X座標
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("X座標")]
        [Attribute.Description("キャラクターの位置のX座標指定します。")]
        LocationX,

        /// <summary>
        /// Y座標
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Y座標")]
        [Attribute.Description("キャラクターの位置のY座標指定します。")]
        LocationY,

        /// <summary>
        /// 魔法攻撃力
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Matk")]
        [Attribute.Description("魔法攻撃力を指定します。")]
        Matk,

        /// <summary>
        /// 魔法攻撃力ダイス
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Matkダイス")]
        [Attribute.Description("魔法攻撃力のダイス補正を指定します。")]
        MatkDice,

        /// <summary>
        /// 魔法防御力
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Mdef")]
        [Attribute.Description("魔法防御力を指定します。")]
        Mdef,

        /// <summary>
        /// 移動力
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("MOVE")]
        [Attribute.Description("移動力を指定します。")]
        Move,

        /// <summary>
        /// 所持金
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("所持金")]
        [Attribute.Description("所持金を指定します。")]
        Money,

        /// <summary>
        /// 行動
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("行動")]
        [Attribute.Description("行動の個性値を指定します。")]
        Movement,

        /// <summary>
        /// Name
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("名前")]
        [Attribute.Description("キャラクター名を指定します。")]
        Name,

        /// <summary>
        /// 性格
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("性格")]
        [Attribute.Description("性格の個性値を指定します。")]
        Personality,

        /// <summary>
        /// 有効範囲
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("RANGE")]
        [Attribute.Description("有効範囲を指定します。")]
        Range,

        /// <summary>
        /// セリフ
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("セリフ")]
        [Attribute.Description("セリフを指定します。")]
        Phrase,

        /// <summary>
        /// 最低有効範囲
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("最低RANGE")]
        [Attribute.Description("最低有効範囲を指定します。")]
        MinRange,

        /// <summary>
        /// Resist
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Resist")]
        [Attribute.Description("抵抗補正を指定します。")]
        Resist,

        /// <summary>
        /// レジストダイス
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Resistダイス")]
        [Attribute.Description("抵抗補正のダイス補正を指定します。")]
        ResistDice,

        /// <summary>
        /// 感覚
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("感覚")]
        [Attribute.Description("感覚のステータスを指定します。")]
        Sense,

        /// <summary>
        /// 繊細
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("繊細")]
        [Attribute.Description("繊細の個性値を指定します。")]
        Sensibility,

        /// <summary>
        /// 真面目
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("真面目")]
        [Attribute.Description("真面目の個性値を指定します。")]
        Seriously,

        /// <summary>
        /// 性別
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("性別")]
        [Attribute.Description("性別を指定します。")]
        Sex,

        /// <summary>
        /// SP
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("SP")]
        [Attribute.Description("SPを指定します。")]
        SP,

        /// <summary>
        /// サイド
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("サイド")]
        [Attribute.Description("作戦の敵味方の判断するためのサイドを指定します。")]
        Side,

        /// <summary>
        /// SPEED
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("SPEED")]
        [Attribute.Description("速度補正を指定します。")]
        Speed,

        /// <summary>
        /// 筋力
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("筋力")]
        [Attribute.Description("筋力のステータスを指定します。")]
        Strength,

        /// <summary>
        /// 種族
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Enum, typeof(Enums.CharacterType))]
        [Attribute.Label("種族")]
        [Attribute.Description("種族を指定します。")]
        Type,

        /// <summary>
        /// Will
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Label("Will")]
        [Attribute.Description("Willを指定します。")]
        Will,

        /// <summary>
        /// プレイヤーキャラクター
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Boolean)]
        [Attribute.Label("プレイヤーキャラクター")]
        [Attribute.Description("プレイヤーキャラクターかを指定します。")]
        IsPlayerCharacter,

        /// <summary>
        /// NPCパーティー
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Boolean)]
        [Attribute.Label("NPCパーティー")]
        [Attribute.Description("NPCパーティーかを指定します。")]
        IsPartyMember,

        /// <summary>
        /// 可視オブジェクト
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Boolean)]
        [Attribute.Label("可視オブジェクト")]
        [Attribute.Description("オブジェクトが可視かを指定します。")]
        IsVisible,

        /// <summary>
        /// ローカル
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Boolean)]
        [Attribute.Label("ローカル")]
        [Attribute.Description("ローカルデータかを指定します。")]
        IsLocal,

        /// <summary>
        /// 所持アイテム
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Collection)]
        [Attribute.Label("所持アイテム")]
        [Attribute.Description("所持アイテムのID配列を指定します。")]
        [Attribute.Collection]
        CharacterItem,

        /// <summary>
        /// 所持スキル
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Collection)]
        [Attribute.Label("所持スキル")]
        [Attribute.Description("所持スキルのID配列を指定します。")]
        [Attribute.Collection]
        CharacterSkill,

        /// <summary>
        /// 所持クラス
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Collection)]
        [Attribute.Label("所持クラス")]
        [Attribute.Description("所持クラスのID配列を指定します。")]
        [Attribute.Collection]
        CharacterClass,

        /// <summary>
        /// パーティー
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Collection)]
        [Attribute.Label("パーティー")]
        [Attribute.Description("パーティーの参加キャラクターのID配列を指定します。")]
        [Attribute.Collection]
        Party,

        /// <summary>
        /// パーティー名
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.String)]
        [Attribute.Label("パーティー名")]
        [Attribute.Description("パーティー名を指定します。")]
        PartyName,

        /// <summary>
        /// 火補正
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("火補正")]
        [Attribute.Description("火属性の補正ダメージを指定します。")]
        [Attribute.Browsable(false)]
        Fire,

        /// <summary>
        /// 火耐性
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("火耐性")]
        [Attribute.Description("火属性の耐性ダメージを指定します。")]
        [Attribute.Browsable(false)]
        FireDef,

        /// <summary>
        /// 水補正
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("水補正")]
        [Attribute.Description("水属性の補正ダメージを指定します。")]
        [Attribute.Browsable(false)]
        Water,

        /// <summary>
        /// 水耐性
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("水耐性")]
        [Attribute.Description("水属性の耐性ダメージを指定します。")]
        [Attribute.Browsable(false)]
        WaterDef,

        /// <summary>
        /// 風補正
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("風補正")]
        [Attribute.Description("風属性の補正ダメージを指定します。")]
        [Attribute.Browsable(false)]
        Wind,

        /// <summary>
        /// 風耐性
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("風耐性")]
        [Attribute.Description("風属性の耐性ダメージを指定します。")]
        [Attribute.Browsable(false)]
        WindDef,

        /// <summary>
        /// 土補正
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("土補正")]
        [Attribute.Description("土属性の補正ダメージを指定します。")]
        [Attribute.Browsable(false)]
        Earth,

        /// <summary>
        /// 土耐性
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("土耐性")]
        [Attribute.Description("土属性の耐性ダメージを指定します。")]
        [Attribute.Browsable(false)]
        EarthDef,

        /// <summary>
        /// 光補正
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("光補正")]
        [Attribute.Description("光属性の補正ダメージを指定します。")]
        [Attribute.Browsable(false)]
        Light,

        /// <summary>
        /// 光耐性
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("光耐性")]
        [Attribute.Description("光属性の耐性ダメージを指定します。")]
        [Attribute.Browsable(false)]
        LightDef,

        /// <summary>
        /// 闇補正
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("闇補正")]
        [Attribute.Description("闇属性の補正ダメージを指定します。")]
        [Attribute.Browsable(false)]
        Dark,

        /// <summary>
        /// 闇耐性
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("闇耐性")]
        [Attribute.Description("闇属性の耐性ダメージを指定します。")]
        [Attribute.Browsable(false)]
        DarkDef,

        /// <summary>
        /// 刺補正
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("刺補正")]
        [Attribute.Description("刺タイプの補正ダメージを指定します。")]
        [Attribute.Browsable(false)]
        Sting,

        /// <summary>
        /// 刺耐性
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("刺耐性")]
        [Attribute.Description("刺タイプの耐性ダメージを指定します。")]
        [Attribute.Browsable(false)]
        StingDef,

        /// <summary>
        /// 斬補正
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("斬補正")]
        [Attribute.Description("斬タイプの補正ダメージを指定します。")]
        [Attribute.Browsable(false)]
        Cut,

        /// <summary>
        /// 斬耐性
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("斬耐性")]
        [Attribute.Description("斬タイプの耐性ダメージを指定します。")]
        [Attribute.Browsable(false)]
        CutDef,

        /// <summary>
        /// 打補正
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("打補正")]
        [Attribute.Description("打タイプの補正ダメージを指定します。")]
        [Attribute.Browsable(false)]
        Blow,

        /// <summary>
        /// 打耐性
        /// </summary>
        [Attribute.Variable(Attribute.VariableValueType.Number)]
        [Attribute.Category("属性補正")]
        [Attribute.Label("打耐性")]
        [Attribute.Description("打タイプの耐性ダメージを指定します。")]
        [Attribute.Browsable(false)]
        BlowDef,
    }
}
