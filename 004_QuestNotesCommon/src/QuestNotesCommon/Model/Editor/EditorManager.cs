/*
 * Holds editor-wide state: a clipboard object plus read-only and mastering flags derived from the
 * current session. IsReadOnlyScneario combines a stored flag with whether another login character
 * is present in the scene. CanMastering compares the current character scenario's master with the
 * user.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Model.Editor
{
    public class EditorManager
    {
        /// <summary>
        /// エディタのクリップボード
        /// </summary>
        public object EditClipboard { get; set; }

        private bool _isReadOnlyScenario;

        public bool IsReadOnlyScneario
        {
            get
            {
                // ロールプレイ中はシナリオとボードが編集不可
                return
                    UserDataManager.Scene.HasOtherLoginCharacter() ||
                    _isReadOnlyScenario;
            }
            // Setting false cannot lift the lock while another login character is present, because
            // the getter ORs both conditions.
            set
            {
                _isReadOnlyScenario = value;
            }
        }

        public bool CanMastering
        {
            get
            {
                // Needs a current character scenario; true for its master or for any Administrator
                // user.
                var scenario = DataContainerManager.CharacterScenarioContainer.GetCurrentCharacterScenario().Scenario;
                return scenario.MasterId == UserDataManager.UserId ||
                    UserDataManager.User.UserType == Enums.UserType.Administrator;
            }
        }
    }
}
