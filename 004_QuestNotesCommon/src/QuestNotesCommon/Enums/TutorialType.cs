using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Enums
{
    /// <summary>
    /// チュートリアルの種類
    /// 表示済みのものは名前で設定（ConfigData.TutorialSet）に保存される
    /// </summary>
    public enum TutorialType
    {
        // なし
        /// <summary>
        /// チュートリアルなし（変換できなかった値もこれになる）
        /// </summary>
        [Description("チュートリアルはありません。")]
        None,

        // ステータス（Statuses）
        /// <summary>
        /// 筋力
        /// </summary>
        [Description("筋力は、武器での攻撃や力仕事の判定に使うステータスです。")]
        Strength,
        /// <summary>
        /// 知力
        /// </summary>
        [Description("知力は、魔法や知識の判定に使うステータスです。")]
        Intelligence,
        /// <summary>
        /// 感覚
        /// </summary>
        [Description("感覚は、物事に気付く判定に使うステータスです。")]
        Sense,
        /// <summary>
        /// 器用
        /// </summary>
        [Description("器用は、細かい作業や狙いの判定に使うステータスです。")]
        Dexterity,
        /// <summary>
        /// 敏捷
        /// </summary>
        [Description("敏捷は、素早さや回避の判定に使うステータスです。")]
        Agility,
        /// <summary>
        /// 体力
        /// </summary>
        [Description("体力は、HPや抵抗の判定に使うステータスです。")]
        Constitution,

        // 行動・反応（ActionType / ReactionType）
        /// <summary>
        /// 攻撃の行動
        /// </summary>
        [Description("攻撃は、対象を選んでダメージを与える行動です。")]
        ActionAttack,
        /// <summary>
        /// 待機の行動
        /// </summary>
        [Description("待機は、何もせずにこのラウンドを終える行動です。")]
        ActionWait,
        /// <summary>
        /// 移動の行動
        /// </summary>
        [Description("移動は、ボードの上で別のマスへ動く行動です。")]
        ActionMove,
        /// <summary>
        /// 行動選択の制限時間
        /// </summary>
        [Description("行動は制限時間のうちに選んでください。")]
        ActionTimer,
        /// <summary>
        /// 抵抗の反応
        /// </summary>
        [Description("抵抗は、魔法などの効果を体力で耐える反応です。")]
        ReactionResist,
        /// <summary>
        /// 回避の反応
        /// </summary>
        [Description("回避は、攻撃をかわす反応です。")]
        ReactionDodge,
        /// <summary>
        /// 防御の反応
        /// </summary>
        [Description("防御は、攻撃を盾や武器で受け止める反応です。")]
        ReactionBlock,

        // アクティブシーン
        /// <summary>
        /// 行動の選択
        /// </summary>
        [Description("アクティブシーンでは、カードを選んで行動を決めます。")]
        ActiveAction,
        /// <summary>
        /// 反応の選択
        /// </summary>
        [Description("攻撃を受けた時は、反応を選んで身を守ります。")]
        ActiveReaction,
        /// <summary>
        /// 対象の選択
        /// </summary>
        [Description("行動の対象を、ボードの上のキャラクターから選びます。")]
        ActiveTargetSelect,
        /// <summary>
        /// ラウンドの終了
        /// </summary>
        [Description("全員の行動が終わると、ラウンドが終わります。")]
        ActiveEnd,
        /// <summary>
        /// 敵がいなくなった時のシーンの自動終了
        /// </summary>
        [Description("敵がいなくなると、シーンは自動で終わります。")]
        ActiveEnd2,
        /// <summary>
        /// ゲームオーバー
        /// </summary>
        [Description("パーティーの全員が倒れると、ゲームオーバーです。")]
        GameOver,
        /// <summary>
        /// ボスの登場
        /// </summary>
        [Description("ボスが現れました。強い敵なので気を付けてください。")]
        Boss,
        /// <summary>
        /// レアキャラクターの登場
        /// </summary>
        [Description("めったに会えないレアキャラクターが現れました。")]
        Rare,

        // 状態
        /// <summary>
        /// 負傷
        /// </summary>
        [Description("負傷すると、ステータスが下がります。")]
        Injure,
        /// <summary>
        /// 昏睡
        /// </summary>
        [Description("昏睡すると、回復するまで行動できません。")]
        Coma,
        /// <summary>
        /// 気絶
        /// </summary>
        [Description("気絶すると、しばらく行動できません。")]
        Knockout,
        /// <summary>
        /// 自分の隠密状態
        /// </summary>
        [Description("隠密状態の間は、相手に見つかりにくくなります。")]
        Stealth,
        /// <summary>
        /// 隠密状態のキャラクター
        /// </summary>
        [Description("隠密状態のキャラクターは、見つけるまで対象にできません。")]
        ConditionStealth,
        /// <summary>
        /// 重量による補正
        /// </summary>
        [Description("持ち物が重すぎると、ステータスに補正がかかります。")]
        Weight,

        // チャットスクリプト（ScriptCommand）
        /// <summary>
        /// チャットのコマンド入力（/で始まる入力）
        /// </summary>
        [Description("チャットで/から始めるとコマンドになります。")]
        ChatCommand,
        /// <summary>
        /// ダイスのスクリプト
        /// </summary>
        [Description("/diceでダイスを振ります（例：2d6）。")]
        ChatScriptDice,
        /// <summary>
        /// ヘルプのスクリプト
        /// </summary>
        [Description("/helpでコマンドの一覧を表示します。")]
        ChatScriptHelp,
        /// <summary>
        /// 退室のスクリプト
        /// </summary>
        [Description("/leaveでルームから退室します。")]
        ChatScriptLeave,
        /// <summary>
        /// 通知のスクリプト
        /// </summary>
        [Description("/noticeで周りに通知を送ります。")]
        ChatScriptNotice,
        /// <summary>
        /// パーティーのスクリプト
        /// </summary>
        [Description("/partyでパーティーのメンバーにだけ話します。")]
        ChatScriptParty,
        /// <summary>
        /// ログ保存のスクリプト
        /// </summary>
        [Description("/saveでログを保存します。")]
        ChatScriptSaveLog,

        // ボード・クエスト
        /// <summary>
        /// ボード
        /// </summary>
        [Description("ボードは、キャラクターが冒険する場所です。")]
        Board,
        /// <summary>
        /// ボードのチップ
        /// </summary>
        [Description("ボードのチップを押すと、そこへ移動します。")]
        BoardTip,
        /// <summary>
        /// ボードに落ちたアイテム
        /// </summary>
        [Description("ボードに落ちたアイテムは、拾うことができます。")]
        Drop,
        /// <summary>
        /// チェック（判定）
        /// </summary>
        [Description("チェックは、ステータスとダイスで成功か失敗かを決める判定です。")]
        Check,
        /// <summary>
        /// カードのイベント
        /// </summary>
        [Description("カードを押すと、そのイベントが起きます。")]
        Card,
        /// <summary>
        /// クエスト中
        /// </summary>
        [Description("クエスト中は、クエストの目的を目指して進みます。")]
        Quest,
        /// <summary>
        /// クエストの検索
        /// </summary>
        [Description("クエストの検索で、遊ぶクエストを探します。")]
        QuestSearch,
        /// <summary>
        /// クエストのクリア
        /// </summary>
        [Description("クエストをクリアすると、報酬がもらえます。")]
        QuestClear,
        /// <summary>
        /// NPCの仲間がいる時のクエストのクリア
        /// </summary>
        [Description("NPCの仲間はクエストのクリアでパーティーから外れます。")]
        QuestClearNPC,
        /// <summary>
        /// クエスト完了画面
        /// </summary>
        [Description("クエスト完了画面で、報酬とレビューを確かめます。")]
        QuestCompletionView,
        /// <summary>
        /// レベルシンク
        /// </summary>
        [Description("レベルシンクで、レベルをチェックポイントに合わせます。")]
        LevelSync,
        /// <summary>
        /// レベルシンクのチェックポイント
        /// </summary>
        [Description("チェックポイントは、レベルシンクで選べるレベルです。")]
        LevelSyncCheckPoint,
        /// <summary>
        /// オープンボードの初期ボードへ戻る
        /// </summary>
        [Description("オープンボードの初めのボードへ戻ります。")]
        ReturnEnterBoard,
        /// <summary>
        /// ホームへ戻る
        /// </summary>
        [Description("ホームポイントへ戻ります。")]
        Returnhome,
        /// <summary>
        /// クエストポイントへ戻る
        /// </summary>
        [Description("クエストポイントへ戻ります。")]
        ReturnQuestPoint,
        /// <summary>
        /// 帰還時のレビュー
        /// </summary>
        [Description("帰還する時に、クエストのレビューを書くことができます。")]
        ReturnConfirmReview,

        // パーティー・コミュニティ
        /// <summary>
        /// NPCの仲間
        /// </summary>
        [Description("NPCの仲間は、パーティーと一緒に冒険します。")]
        PartyNPC,
        /// <summary>
        /// パーティーへの招待
        /// </summary>
        [Description("他のキャラクターをパーティーに招待できます。")]
        Invite,
        /// <summary>
        /// パーティーの作成
        /// </summary>
        [Description("パーティーを作ると、仲間と一緒に冒険できます。")]
        CreateParty,
        /// <summary>
        /// コミュニティ
        /// </summary>
        [Description("コミュニティで、パーティーやフレンドを管理します。")]
        Community,
        /// <summary>
        /// コミュニティの最初のタブ
        /// </summary>
        [Description("コミュニティのタブで、表示する一覧を切り替えます。")]
        CustumView_First,
        /// <summary>
        /// コミュニティのパーティータブ
        /// </summary>
        [Description("パーティーのタブで、メンバーを確かめます。")]
        CustumView_Party,
        /// <summary>
        /// コミュニティのフレンドタブ
        /// </summary>
        [Description("フレンドのタブで、フレンドを確かめます。")]
        CustumView_Friend,
        /// <summary>
        /// メール
        /// </summary>
        [Description("メールで、他のプレイヤーに手紙やアイテムを送ります。")]
        Mail,
        /// <summary>
        /// トレード
        /// </summary>
        [Description("トレードで、他のキャラクターとアイテムを交換します。")]
        Trade1,
        /// <summary>
        /// 通報
        /// </summary>
        [Description("迷惑なプレイヤーを通報できます。")]
        Report,
        /// <summary>
        /// キャラクターの共有
        /// </summary>
        [Description("共有したキャラクターは、他のプレイヤーが仲間にできます。")]
        CharacterSharable,

        // キャラクター・アイテム
        /// <summary>
        /// キャラクターのパネル
        /// </summary>
        [Description("キャラクターのパネルで、ステータスや特徴を確かめます。")]
        CharacterCommon,
        /// <summary>
        /// アイテムの追加と装備
        /// </summary>
        [Description("アイテムを選んで装備します。")]
        AddItemsAndEquip,
        /// <summary>
        /// 特徴の編集
        /// </summary>
        [Description("キャラクターの特徴を編集します。")]
        EditCharacteristic,
        /// <summary>
        /// 台詞の編集
        /// </summary>
        [Description("キャラクターの台詞を編集します。")]
        EditPhrase,
        /// <summary>
        /// アイテムのパネル
        /// </summary>
        [Description("アイテムのパネルで、持ち物を使ったり装備したりします。")]
        Item,
        /// <summary>
        /// スキルのパネル
        /// </summary>
        [Description("スキルのパネルで、スキルを使ったりレベルアップしたりします。")]
        Skill,
        /// <summary>
        /// 倉庫のパネル
        /// </summary>
        [Description("倉庫に、アイテムを預けたり引き出したりします。")]
        RepositoryPanel,
        /// <summary>
        /// クエスト中に手に入れたアイテム
        /// </summary>
        [Description("クエスト中に手に入れたアイテムは、クエストを終えると持ち帰れます。")]
        TempData,
        /// <summary>
        /// 一時的なアイテムやスキルの消去
        /// </summary>
        [Description("一時的なアイテムやスキルは、クエストを終えると消えます。")]
        TempDelete,
        /// <summary>
        /// 意思（作戦）の設定
        /// </summary>
        [Description("意思で、キャラクターの作戦を決めます。")]
        WillSettingView_First,
        /// <summary>
        /// カスタマイズ
        /// </summary>
        [Description("カスタマイズで、アイテムに効果を加えます。")]
        Customize,
        /// <summary>
        /// ライセンス
        /// </summary>
        [Description("ライセンスを表示します。")]
        License,
        /// <summary>
        /// ショップ
        /// </summary>
        [Description("ショップで、アイテムを買ったり売ったりします。")]
        H05,
        /// <summary>
        /// 名誉のショップ
        /// </summary>
        [Description("名誉のショップで、名誉とアイテムを交換します。")]
        H06,

        // キャラクター作成・設定
        /// <summary>
        /// キャラクター選択
        /// </summary>
        [Description("ログインするキャラクターを選ぶか、空きスロットに作成します。")]
        LoginView,
        /// <summary>
        /// キャラクター作成の基本情報
        /// </summary>
        [Description("キャラクターの名前や性別などの基本情報を決めます。")]
        CreateCharacterBasic,
        /// <summary>
        /// キャラクター作成のステータス
        /// </summary>
        [Description("ポイントを振り分けて、ステータスを決めます。")]
        CreateCharacterStatus,
        /// <summary>
        /// キャラクター作成の職業
        /// </summary>
        [Description("キャラクターの職業を選びます。")]
        CreateCharacterClass,
        /// <summary>
        /// キャラクター作成のスキル
        /// </summary>
        [Description("ポイントを振り分けて、基本技能を決めます。")]
        CreateCharacterSkill,
        /// <summary>
        /// キャラクター作成の性格
        /// </summary>
        [Description("キャラクターの性格を決めます。")]
        CreateCharacterPersonality,
        /// <summary>
        /// 設定
        /// </summary>
        [Description("設定で、ゲームの動きを変えます。")]
        Config,
        /// <summary>
        /// 基本設定
        /// </summary>
        [Description("基本設定で、音やチュートリアルなどを切り替えます。")]
        ConfigBasic,
        /// <summary>
        /// ブロックの設定
        /// </summary>
        [Description("ブロックしたユーザーやキャラクターを管理します。")]
        ConfigBlock,
        /// <summary>
        /// ユーザーの設定
        /// </summary>
        [Description("ユーザーのパスワードやメールアドレスを変えます。")]
        ConfigUser,
    }
}
