/*
 * Applies the logged-in user's block list: entries flagged IsCharacter block a character by id,
 * and the remaining entries are words masked out of text.
 */
using System.Linq;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ユーザーのブロック設定(キャラクターと語)を確かめるクラスです。
    /// </summary>
    public static class BlockChecker
    {
        /// <summary>
        /// ブロックした語を置き換える文字です。
        /// </summary>
        public const char MaskCharacter = '*';

        /// <summary>
        /// キャラクターをブロックしているかを取得します。
        /// </summary>
        /// <param name="characterId">キャラクターID</param>
        public static bool IsBlocked(string characterId)
        {
            var user = UserDataManager.User;
            // With no user, no block list or no id, nothing counts as blocked.
            if (user == null || user.Block == null || string.IsNullOrEmpty(characterId))
            {
                return false;
            }
            // Character ids must match Target exactly.
            return user.Block.Any(p => p.IsCharacter && p.Target == characterId);
        }

        /// <summary>
        /// 文章に含まれるブロックした語を伏せ字にします。
        /// </summary>
        /// <param name="content">文章</param>
        /// <returns>ブロックした語を * に置き換えた文章</returns>
        public static string CheckTextContent(string content)
        {
            var user = UserDataManager.User;
            if (user == null || user.Block == null || string.IsNullOrEmpty(content))
            {
                return content;
            }
            // Empty targets are filtered out because String.Replace throws on an empty old value.
            foreach (var block in user.Block.Where(p => !p.IsCharacter && !string.IsNullOrEmpty(p.Target)))
            {
                // Each occurrence is replaced by the same number of mask characters, so "abc"
                // becomes "***". Words are applied in list order, so later entries see text that
                // earlier entries have already masked.
                content = content.Replace(block.Target, new string(MaskCharacter, block.Target.Length));
            }
            return content;
        }
    }
}
