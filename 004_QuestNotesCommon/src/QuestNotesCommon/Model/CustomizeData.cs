namespace QuestNotesCommon.Model
{
    /// <summary>
    /// アイテム・スキルのユニーク化（カスタマイズ）の内容
    /// CharacterItem.Customize / CharacterSkill.Customize にシリアライズして保持する
    /// </summary>
    public class CustomizeData
    {
        /// <summary>
        /// 名前
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 解説
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 画像のURL
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// 画像の作者名
        /// </summary>
        public string IllustratorName { get; set; }

        /// <summary>
        /// アイコンのURL
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// 効果の説明文
        /// </summary>
        public string EffectText { get; set; }

        /// <summary>
        /// 特殊効果の説明文
        /// </summary>
        public string Message { get; set; }
    }
}
