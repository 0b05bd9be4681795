namespace QuestNotesCommon.Model.Variable
{
    /// <summary>
    /// 値を読み取る変数のID（変数の参照を含むことができます）
    /// </summary>
    public class ReadVariableId : VariableId
    {
        /// <summary>
        /// ReadVariableId のインスタンスを生成します。
        /// </summary>
        public ReadVariableId()
        {
        }

        /// <summary>
        /// ID を指定して ReadVariableId のインスタンスを生成します。
        /// </summary>
        /// <param name="value">ID</param>
        public ReadVariableId(string value)
            : base(value)
        {
        }

        public static implicit operator ReadVariableId(string value)
        {
            return new ReadVariableId(value);
        }
    }
}
