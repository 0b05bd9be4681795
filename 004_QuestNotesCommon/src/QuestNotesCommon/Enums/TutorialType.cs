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
        None,

        // ステータス（Statuses）
        /// <summary>
        /// 筋力
        /// </summary>
        Strength,
        /// <summary>
        /// 知力
        /// </summary>
        Intelligence,
        /// <summary>
        /// 感覚
        /// </summary>
        Sense,
        /// <summary>
        /// 器用
        /// </summary>
        Dexterity,
        /// <summary>
        /// 敏捷
        /// </summary>
        Agility,
        /// <summary>
        /// 体力
        /// </summary>
        Constitution,

        // 行動・反応（ActionType / ReactionType）
        /// <summary>
        /// 攻撃の行動
        /// </summary>
        ActionAttack,
        /// <summary>
        /// 待機の行動
        /// </summary>
        ActionWait,
        /// <summary>
        /// 移動の行動
        /// </summary>
        ActionMove,
        /// <summary>
        /// 行動選択の制限時間
        /// </summary>
        ActionTimer,
        /// <summary>
        /// 抵抗の反応
        /// </summary>
        ReactionResist,
        /// <summary>
        /// 回避の反応
        /// </summary>
        ReactionDodge,
        /// <summary>
        /// 防御の反応
        /// </summary>
        ReactionBlock,

        // アクティブシーン
        /// <summary>
        /// 行動の選択
        /// </summary>
        ActiveAction,
        /// <summary>
        /// 反応の選択
        /// </summary>
        ActiveReaction,
        /// <summary>
        /// 対象の選択
        /// </summary>
        ActiveTargetSelect,
        /// <summary>
        /// ラウンドの終了
        /// </summary>
        ActiveEnd,
        /// <summary>
        /// 敵がいなくなった時のシーンの自動終了
        /// </summary>
        ActiveEnd2,
        /// <summary>
        /// ゲームオーバー
        /// </summary>
        GameOver,
        /// <summary>
        /// ボスの登場
        /// </summary>
        Boss,
        /// <summary>
        /// レアキャラクターの登場
        /// </summary>
        Rare,

        // 状態
        /// <summary>
        /// 負傷
        /// </summary>
        Injure,
        /// <summary>
        /// 昏睡
        /// </summary>
        Coma,
        /// <summary>
        /// 気絶
        /// </summary>
        Knockout,
        /// <summary>
        /// 自分の隠密状態
        /// </summary>
        Stealth,
        /// <summary>
        /// 隠密状態のキャラクター
        /// </summary>
        ConditionStealth,
        /// <summary>
        /// 重量による補正
        /// </summary>
        Weight,

        // チャットスクリプト（ScriptCommand）
        /// <summary>
        /// チャットのコマンド入力（/で始まる入力）
        /// </summary>
        ChatCommand,
        /// <summary>
        /// ダイスのスクリプト
        /// </summary>
        ChatScriptDice,
        /// <summary>
        /// ヘルプのスクリプト
        /// </summary>
        ChatScriptHelp,
        /// <summary>
        /// 退室のスクリプト
        /// </summary>
        ChatScriptLeave,
        /// <summary>
        /// 通知のスクリプト
        /// </summary>
        ChatScriptNotice,
        /// <summary>
        /// パーティーのスクリプト
        /// </summary>
        ChatScriptParty,
        /// <summary>
        /// ログ保存のスクリプト
        /// </summary>
        ChatScriptSaveLog,

        // ボード・クエスト
        /// <summary>
        /// ボード
        /// </summary>
        Board,
        /// <summary>
        /// ボードのチップ
        /// </summary>
        BoardTip,
        /// <summary>
        /// ボードに落ちたアイテム
        /// </summary>
        Drop,
        /// <summary>
        /// チェック（判定）
        /// </summary>
        Check,
        /// <summary>
        /// カードのイベント
        /// </summary>
        Card,
        /// <summary>
        /// クエスト中
        /// </summary>
        Quest,
        /// <summary>
        /// クエストの検索
        /// </summary>
        QuestSearch,
        /// <summary>
        /// クエストのクリア
        /// </summary>
        QuestClear,
        /// <summary>
        /// NPCの仲間がいる時のクエストのクリア
        /// </summary>
        QuestClearNPC,
        /// <summary>
        /// クエスト完了画面
        /// </summary>
        QuestCompletionView,
        /// <summary>
        /// レベルシンク
        /// </summary>
        LevelSync,
        /// <summary>
        /// レベルシンクのチェックポイント
        /// </summary>
        LevelSyncCheckPoint,
        /// <summary>
        /// オープンボードの初期ボードへ戻る
        /// </summary>
        ReturnEnterBoard,
        /// <summary>
        /// ホームへ戻る
        /// </summary>
        Returnhome,
        /// <summary>
        /// クエストポイントへ戻る
        /// </summary>
        ReturnQuestPoint,
        /// <summary>
        /// 帰還時のレビュー
        /// </summary>
        ReturnConfirmReview,

        // パーティー・コミュニティ
        /// <summary>
        /// NPCの仲間
        /// </summary>
        PartyNPC,
        /// <summary>
        /// パーティーへの招待
        /// </summary>
        Invite,
        /// <summary>
        /// パーティーの作成
        /// </summary>
        CreateParty,
        /// <summary>
        /// コミュニティ
        /// </summary>
        Community,
        /// <summary>
        /// コミュニティの最初のタブ
        /// </summary>
        CustumView_First,
        /// <summary>
        /// コミュニティのパーティータブ
        /// </summary>
        CustumView_Party,
        /// <summary>
        /// コミュニティのフレンドタブ
        /// </summary>
        CustumView_Friend,
        /// <summary>
        /// メール
        /// </summary>
        Mail,
        /// <summary>
        /// トレード
        /// </summary>
        Trade1,
        /// <summary>
        /// 通報
        /// </summary>
        Report,
        /// <summary>
        /// キャラクターの共有
        /// </summary>
        CharacterSharable,

        // キャラクター・アイテム
        /// <summary>
        /// キャラクターのパネル
        /// </summary>
        CharacterCommon,
        /// <summary>
        /// アイテムの追加と装備
        /// </summary>
        AddItemsAndEquip,
        /// <summary>
        /// 特徴の編集
        /// </summary>
        EditCharacteristic,
        /// <summary>
        /// 台詞の編集
        /// </summary>
        EditPhrase,
        /// <summary>
        /// アイテムのパネル
        /// </summary>
        Item,
        /// <summary>
        /// スキルのパネル
        /// </summary>
        Skill,
        /// <summary>
        /// 倉庫のパネル
        /// </summary>
        RepositoryPanel,
        /// <summary>
        /// クエスト中に手に入れたアイテム
        /// </summary>
        TempData,
        /// <summary>
        /// 一時的なアイテムやスキルの消去
        /// </summary>
        TempDelete,
        /// <summary>
        /// 意思（作戦）の設定
        /// </summary>
        WillSettingView_First,
        /// <summary>
        /// カスタマイズ
        /// </summary>
        Customize,
        /// <summary>
        /// ライセンス
        /// </summary>
        License,
        /// <summary>
        /// ショップ
        /// </summary>
        H05,
        /// <summary>
        /// 名誉のショップ
        /// </summary>
        H06,

        // キャラクター作成・設定
        /// <summary>
        /// キャラクター選択
        /// </summary>
        LoginView,
        /// <summary>
        /// キャラクター作成の基本情報
        /// </summary>
        CreateCharacterBasic,
        /// <summary>
        /// キャラクター作成のステータス
        /// </summary>
        CreateCharacterStatus,
        /// <summary>
        /// キャラクター作成の職業
        /// </summary>
        CreateCharacterClass,
        /// <summary>
        /// キャラクター作成のスキル
        /// </summary>
        CreateCharacterSkill,
        /// <summary>
        /// キャラクター作成の性格
        /// </summary>
        CreateCharacterPersonality,
        /// <summary>
        /// 設定
        /// </summary>
        Config,
        /// <summary>
        /// 基本設定
        /// </summary>
        ConfigBasic,
        /// <summary>
        /// ブロックの設定
        /// </summary>
        ConfigBlock,
        /// <summary>
        /// ユーザーの設定
        /// </summary>
        ConfigUser,
    }
}
