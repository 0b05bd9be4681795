/*
 * Helpers for characters: deciding which characters this client must act for, ordering skills for
 * display, giving experience and class experience to the character being played with log and sound
 * feedback, reloading that character from the server, and building face-icon URLs. Most of these
 * work on UserDataManager.Character and do nothing, or return false, when it is null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.Service.ScenarioLoader;

namespace QuestNotesCommon.Utility
{
    using Character = QuestNotesCommon.Model.Entity.Character;

    /// <summary>
    /// キャラクターに関するユーティリティ
    /// </summary>
    public static class CharacterUtility
    {
        /// <summary>
        /// 代理で処理する必要があるキャラクターかどうか
        /// （NPC・NPCとして同行するパーティーメンバー・ログアウト中のプレイヤーキャラクターは、そのプレイヤー自身のクライアントが処理しない）
        /// </summary>
        /// <param name="characterId">キャラクターID</param>
        public static bool IsRequireProxy(string characterId)
        {
            // A character that is not in the container is handled by proxy as well.
            var character = DataContainerManager.CharacterContainer.Get(characterId);
            if (character == null)
            {
                return true;
            }
            // Copies and party members are always proxied, whatever their login state.
            if (!character.IsOriginal || character.IsPartyMember)
            {
                return true;
            }
            return !character.IsLogin;
        }

        /// <summary>
        /// スキルを表示順（タイミング、クラス、名前の順）に並べる
        /// </summary>
        public static IEnumerable<CharacterSkill> OrderSkills(IEnumerable<CharacterSkill> skills)
        {
            // Null entries and entries without a Skill are dropped before sorting, and missing
            // class or name values sort as empty strings, so they come first within their group.
            return skills
                .Where(p => p != null && p.Skill != null)
                .OrderBy(p => p.Skill.SkillTimingType)
                .ThenBy(p => p.Skill.RequireClass ?? "")
                .ThenBy(p => ((IDetailData)p).Name ?? "");
        }

        /// <summary>
        /// 操作中のキャラクターに経験値を与える
        /// </summary>
        /// <param name="experience">経験値</param>
        /// <returns>レベルアップしたかどうか</returns>
        public static bool IsLevelUp(int experience)
        {
            var character = UserDataManager.Character;
            // Zero or negative experience returns false before anything is logged.
            if (experience <= 0 || character == null || character.CharacterBase == null || character.CharacterBase.PlayerCharacter == null)
            {
                return false;
            }
            var characterBase = character.CharacterBase;

            UserDataManager.MainView.LogView.AddMessage(string.Format("{0}EXP 手に入れた。", experience));

            // 限界レベルでは経験値が一定値を上回るごとに名誉点を得る
            if (characterBase.CanGetHonorByOverExperience(experience))
            {
                UserDataManager.User.Honor++;
                UserDataManager.MainView.LogView.AddMessage("1名誉点 手に入れた。");
            }

            // A false result means no level-up, so there is no sound and no refresh.
            if (!characterBase.GiveExperience(experience))
            {
                return false;
            }

            UserDataManager.SoundManager.PlaySystemSound("Sound/levelup.mp3");
            UserDataManager.MainView.LogView.AddMessage(string.Format("レベルが{0}に上がった！(CP+{1})", characterBase.Level, CharacterBase.LevelUpCPBonus));
            // The level-up changed the character data, so the revision is refreshed after the
            // messages.
            character.RefreshRevision();
            return true;
        }

        /// <summary>
        /// 操作中のキャラクターのメインクラスにクラス経験値を与える
        /// </summary>
        public static void GiveClassExperience()
        {
            var character = UserDataManager.Character;
            if (character == null || character.CharacterBase == null)
            {
                return;
            }
            var mainClass = character.CharacterBase.GetMainClass();
            if (mainClass == null || mainClass.Class == null)
            {
                return;
            }
            // True means the class level went up; otherwise the experience is given silently.
            if (mainClass.GiveExperience())
            {
                UserDataManager.SoundManager.PlaySystemSound("Sound/levelup.mp3");
                UserDataManager.MainView.LogView.AddMessage(string.Format("[{0}]のクラスレベルが{1}に上がった！", mainClass.Class.Name, mainClass.ActualLevel));
            }
        }

        /// <summary>
        /// 操作中のキャラクターをサーバーのデータで読み込み直す
        /// </summary>
        public static Task RefreshCharacter()
        {
            var character = UserDataManager.Character;
            if (character == null)
            {
                // Without a character there is nothing to reload, and an already finished task is
                // returned.
                return TaskUtility.True;
            }

            var taskSource = new TaskCompletionSource<bool>();
            // Only these parts are requested, and they are what the copy below replaces.
            var flag = GetCharacterDataFlag.Skill
                | GetCharacterDataFlag.Item
                | GetCharacterDataFlag.Class
                | GetCharacterDataFlag.Condition
                | GetCharacterDataFlag.Status;
            UserDataManager.QuestNotesClient.GetCharacterWithFlagTaskAsync(character.Id, flag).ContinueWithOnDispatcher(p =>
            {
                var loaded = p.Result;
                if (loaded == null)
                {
                    taskSource.TrySetResult(false);
                    return;
                }

                // The base data is kept when the reply carries none; every other field is
                // overwritten, even with null.
                if (loaded.CharacterBase != null)
                {
                    character.CharacterBase = loaded.CharacterBase;
                }
                character.Condition = loaded.Condition;
                character.IsVisible = loaded.IsVisible;
                character.DamageHP = loaded.DamageHP;
                character.DamageSP = loaded.DamageSP;
                character.DamageAP = loaded.DamageAP;
                character.DamageWill = loaded.DamageWill;
                character.UsedWill = loaded.UsedWill;
                character.ActualLevel = loaded.ActualLevel;
                character.Source = loaded.Source;
                character.Default = loaded.Default;
                // Missing temporary data is replaced with a new empty TempData, so callers can
                // rely on it being set.
                character.TempData = loaded.TempData ?? new TempData();

                // The task completes only after the container has stored the character and
                // UserDataManager.Character has been assigned again.
                DataContainerManager.CharacterContainer.Set(character).ContinueWithOnDispatcher(p2 =>
                {
                    // 基礎データの入れ替えを反映する
                    UserDataManager.Character = character;
                    taskSource.TrySetResult(true);
                });
            });
            return taskSource.Task;
        }

        /// <summary>
        /// 顔アイコンの画像URLを取得する
        /// </summary>
        /// <param name="character">キャラクター</param>
        /// <param name="faceImageId">顔アイコンのID（空の場合はキャラクターの顔画像）</param>
        public static string GetFaceImage(Character character, string faceImageId)
        {
            if (character == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(faceImageId))
            {
                // With no icon id the face image of the base data is used, or null when there is
                // no base data.
                return character.CharacterBase == null ? null : character.CharacterBase.FaceImage;
            }
            // 顔アイコンは「キャラクターID@アイコンID」のファイルとしてアップロードされている
            var client = new FileServiceClient();
            // For character "c12" and icon "smile" the file name is "c12@smile".
            return client.GetPath(UploadType.CharacterThumb, character.Id + "@" + faceImageId);
        }
    }
}
