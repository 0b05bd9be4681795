/*
 * Sends command log lines to the on-screen log view, tagged with a severity label, but only when
 * the current character is a master. Both the master check and the write run later on the
 * dispatcher.
 */
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Utility
{
    /// <summary>
    /// マスター（シナリオの作成者）向けのユーティリティ
    /// </summary>
    public static class MasterUtility
    {
        /// <summary>
        /// コマンドの実行結果などをマスター向けにログへ表示します。
        /// 操作中のキャラクターがマスターでない場合は表示しません。
        /// </summary>
        /// <param name="message">表示する内容</param>
        /// <param name="type">ログの種類</param>
        public static void AddLog(string message, CommandLogType type)
        {
            // The text is built before dispatching, so type Warn with message "x" becomes "[警告]x".
            var text = string.Format("[{0}]{1}", GetTypeText(type), message);
            UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
            {
                var character = UserDataManager.Character;
                // Checked inside the dispatched callback, so it uses the character that is current
                // when the callback runs, not when AddLog was called. With no character, the line
                // is dropped silently.
                if (character == null || character.CharacterBase == null || !character.CharacterBase.IsMaster())
                {
                    return;
                }
                if (UserDataManager.MainView != null && UserDataManager.MainView.LogView != null)
                {
                    UserDataManager.MainView.LogView.AddMessage(text);
                }
            });
        }

        /// <summary>
        /// ログの種類の表示名を返します。
        /// </summary>
        private static string GetTypeText(CommandLogType type)
        {
            switch (type)
            {
                case CommandLogType.Error:
                    return "エラー";
                case CommandLogType.Warn:
                    return "警告";
                // Any log type other than Error and Warn gets the information label.
                default:
                    return "情報";
            }
        }
    }
}
