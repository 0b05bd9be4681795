using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// メッセージでプレイヤーに入力を求めるデータの種類
    /// </summary>
    public enum InputDataType
    {
        /// <summary>
        /// 入力なし（選択肢がある場合は選択肢）
        /// </summary>
        [Label("なし")]
        None,

        /// <summary>
        /// 選択肢の選択
        /// </summary>
        [Label("選択肢")]
        Selection,

        /// <summary>
        /// 数値の入力
        /// </summary>
        [Label("数値")]
        NumberOnly,

        /// <summary>
        /// 文字列の入力
        /// </summary>
        [Label("テキスト")]
        Text,

        /// <summary>
        /// キャラクターの選択
        /// </summary>
        [Label("キャラクター")]
        Character,

        /// <summary>
        /// 所持アイテムの選択
        /// </summary>
        [Label("アイテム")]
        Item,

        /// <summary>
        /// 所持スキルの選択
        /// </summary>
        [Label("スキル")]
        Skill,

        /// <summary>
        /// 数値の入力（<see cref="NumberOnly"/>の別名）
        /// </summary>
        [Browsable(false)]
        NumberInput = NumberOnly,

        /// <summary>
        /// 文字列の入力（<see cref="Text"/>の別名）
        /// </summary>
        [Browsable(false)]
        StringInput = Text,

        /// <summary>
        /// キャラクターの選択（<see cref="Character"/>の別名）
        /// </summary>
        [Browsable(false)]
        CharacterSelection = Character,

        /// <summary>
        /// 所持アイテムの選択（<see cref="Item"/>の別名）
        /// </summary>
        [Browsable(false)]
        ItemSelection = Item,

        /// <summary>
        /// ダンジョンの選択
        /// </summary>
        [Browsable(false)]
        DungeonSelection = 7,
    }
}
