/*
 * Tracks one character's progress on one scenario and settles its end. Clear works out experience
 * from capped base rewards plus any bonuses, pays gold into the player's money and writes log
 * lines. Commit then sends those totals to the server and marks the run completed. The totals sit
 * in two private fields that Clear writes and SendQuestStateMessage sends, so Clear must run on
 * the same instance before Commit. GetNotifyMessage is a separate gate that returns the first
 * reason the current character may not join, or null. Most inputs come from the shared
 * UserDataManager state rather than from parameters.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Message;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility;
using System.Xml.Serialization;
using PhoneGapSharpCore.Json;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// IsReference makes the data contract serializer keep object identity, so shared or circular
    /// references such as Scenario are written once and referenced after that.
    /// </summary>
    [DataContract(IsReference = true)]
    public class CharacterScenario : PhoneGapSharpCore.StructuralObjectBase,
        QuestNotesCommon.Interface.IEntity, QuestNotesCommon.Interface.ISerializedCloneable
    {
        public CharacterScenario()
        {
            // Starts every new instance with an empty variable collection, which the
            // VariableContainer getter later wraps.
            CharacterVariable = new ObservableCollection<CharacterVariable>();
        }

        [DataMember()]
        public string Id { get; set; }
        [DataMember()]
        public string OwnerId { get; set; }
        [DataMember()]
        public string ScenarioId { get; set; }
        [DataMember()]
        public int State { get; set; }
        [DataMember()]
        public bool IsCompleted { get; set; }
        [DataMember()]
        public DateTime? StartDate { get; set; }
        [DataMember()]
        public DateTime? ClearDate { get; set; }
        [DataMember()]
        public bool IsFirstPlay { get; set; }
        [DataMember()]
        public int BaseReward { get; set; }
        [DataMember()]
        public int PlayCount { get; set; }
        [DataMember()]
        public string CharacterId { get; set; }

        /// <summary>
        /// The back-reference to the owning player character is left out of both the data contract
        /// and the XML output.
        /// </summary>
        [IgnoreDataMember()]
        [XmlIgnore()]
        public virtual PlayerCharacter PlayerCharacter { get; set; }

        [DataMember()]
        public virtual Scenario Scenario { get; set; }

        [DataMember()]
        [XmlIgnore()]
        public virtual ObservableCollection<CharacterVariable> CharacterVariable { get; set; }

        /// <summary>
        /// Typed view over the integer State field: reading converts State to the enum, and writing
        /// stores the enum's integer value back into State.
        /// </summary>
        [DataMember()]
        [XmlIgnore()]
        public QuestState QuestState
        {
            get { return State.ToEnum<QuestState>(); }
            set { State = (int)value; }
        }

        [Bindable()]
        [IgnoreDataMember()]
        [XmlIgnore()]
        public bool IsCleared
        {
            // A run counts as cleared only when it is completed and its state is not Failed, so a
            // completed failed run reports false here and true for IsFailed.
            get { return IsCompleted && QuestState != QuestState.Failed; }
        }

        [Bindable()]
        [IgnoreDataMember()]
        [XmlIgnore()]
        public bool IsFailed
        {
            get { return QuestState == QuestState.Failed; }
        }

        private VariableContainer<CharacterVariable> _variableContainer;

        [XmlIgnore()]
        [IgnoreDataMember()]
        public VariableContainer<CharacterVariable> VariableContainer
        {
            get
            {
                // Built lazily once and then cached. Id and the CharacterVariable collection are
                // captured at that moment, so replacing either property afterwards does not reach
                // the existing container.
                if (_variableContainer == null)
                {
                    _variableContainer = new VariableContainer<CharacterVariable>();
                    _variableContainer.Id = this.Id;
                    _variableContainer.VariableType = VariableType.Character;
                    _variableContainer.VariableSource = this.CharacterVariable;
                }
                return _variableContainer;
            }
        }

        /// <summary>
        /// 名誉点並びに EXP、ゴールド獲得を行います。
        /// </summary>
        public void Clear()
        {
            // Keeps the first clear time on repeated calls. GetBonusRewards reads ClearDate.Value,
            // so it has to be set before the rewards are computed.
            if(ClearDate == null)
            {
                ClearDate = DateTime.Now;
            }

            UserDataManager.SoundManager.Play("https://media.example/sounds/quest-clear", true, "__system", 1);


            // These early returns happen after the clear date and the sound, but before the state
            // becomes Cleared. The result fields then keep their earlier values, which are zero on
            // a new instance.
            if (UserDataManager.Character.CharacterBase.IsMaster() == true) return;
            if (UserDataManager.UserId == Scenario.MasterId) return;

            // クエストクリア済の場合は報酬を付与しない
            if (IsCompleted == true) return;

            // Materialised once, so the base rewards, whose ActualValue is set while enumerating,
            // are computed a single time and bonuses can be appended.
            var rewardDataArray = GetBaseRewards().ToList();

            bool isEnableBonus = RewardUtility.IsEnableBonus(UserDataManager.Character, Scenario);
            if (isEnableBonus == true)
            {
                var bonus = GetBonusRewards(UserDataManager.Character.CharacterBase, UserDataManager.Character.Party);
                rewardDataArray.AddRange(bonus);
            }

            // Experience is the sum of every ActualValue. Example: base 10, capped list rewards 20
            // and a daily bonus of 20 give 50.
            _resultExperience = rewardDataArray.Sum(p => p.ActualValue);

            //ゴールド獲得処理
            if (QuestState != QuestState.Cleared)
            {
                //報酬ゴールド
                _resultMoney = UserDataManager.ScenarioData.RewardMoney;
                //所持金上限制限
                int maxMoney = RewardUtility.GetMaxMoney(UserDataManager.Character, Scenario);
                // Example: reward money 100, cap 80 and two members who require a party cost give
                // 80 minus 20, so 60 is added.
                _resultMoney = Math.Min(_resultMoney, maxMoney);
                //パーティメンバ人数分ゴールド消費
                int requireMemberCount = UserDataManager.Character.GetPartyCharactersOrOwn().Where(p => IsRequirePartyCost(p)).Count();
                // Can drop below zero when the party cost exceeds the reward, and in that case the
                // player's money goes down.
                _resultMoney -= 10 * requireMemberCount;
                UserDataManager.Character.CharacterBase.PlayerCharacter.Money += _resultMoney;

                if (QuestState != QuestState.Cleared)
                {
                    //失敗クエストによって所持金を減らすケースがあるため、そのケースだけ報酬メッセージ出す
                    if (_resultMoney > 0)
                    {
                        UserDataManager.MainView.LogView.AddMessage(String.Format("{0}ルド 手に入れた。", _resultMoney));
                    }

                    // 失敗クエストでのクラス経験値獲得ダイアログ表示のため、レベルアップ表示を行う
                    CharacterUtility.IsLevelUp(_resultExperience);
                    //クラスEXPをクラスに付与する
                    CharacterUtility.GiveClassExperience();

                    // 失敗クエストでの名誉点表示のため、クエスト報酬を順に画面に出力する
                    foreach (var reward in rewardDataArray.Where(p => p.Honor != 0))
                    {
                        // One log line per reward with non-zero honor, and the user's honor rises
                        // by one for each such line.
                        UserDataManager.MainView.LogView.AddMessage(String.Format("{0} {1}名誉点 手に入れた。", reward.Description, reward.Honor));
                        UserDataManager.User.Honor++;
                    }
                }
            }

            // The tutorial is started without waiting, so the state is set to Cleared while it may
            // still be showing.
            ShowTutorialAsync();
            QuestState = QuestState.Cleared;
        }

        /// <summary>
        /// Shows the quest-clear tutorial. After that task finishes, on the dispatcher, it shows
        /// the NPC tutorial only if the party has a character that is both a party member and
        /// original.
        /// </summary>
        private void ShowTutorialAsync()
        {
            //チュートリアル表示
            var task = TutorialUtility.ShowTutorial(TutorialType.QuestClear);
            task.ContinueWithOnDispatcher(p =>
            {
                if (UserDataManager.Character.Party != null)
                {
                    var star = UserDataManager.Character.Party.Character.Where(p2 => p2.IsPartyMember && p2.IsOriginal == true).FirstOrDefault();
                    if (star != null)
                    {
                        TutorialUtility.ShowTutorial(TutorialType.QuestClearNPC);
                    }
                }
            });
        }

        /// <summary>
        /// Per-instance results of Clear. They are not serialized, so they exist only on the object
        /// where Clear ran.
        /// </summary>
        private int _resultMoney;
        private int _resultExperience;

        /// <summary>
        /// Stamps the player's last clear date, which GetBonusRewards compares on the next clear
        /// for the daily bonus. It then sends the totals from Clear and marks the run completed.
        /// </summary>
        public void Commit()
        {
            //クエストクリアの日付を保存
            UserDataManager.Character.CharacterBase.PlayerCharacter.LastQuestClearDate = DateTime.Now;

            Action<bool> completeAction = p =>
            {
                if (p == false)
                {
                    // サーバ側で報酬ポイントを超えた場合
                    UserDataManager.MainView.LogView.AddMessage("報酬ポイントを超えたため一部の報酬データがキャンセルされました。");
                }
            };

            //マルチプレイ時は送信完了まで操作不可
            if (UserDataManager.Scene.HasOtherPlayerCharacterOnParty() == true)
            {
                UserDataManager.MainView.IsEnabledBoard = false;
                UserDataManager.MainView.ShowWaitingWindow(false);
            }

            // Left empty when the player has no Invited phrase, so the message always carries a
            // non-null string.
            string thanksMessage = "";
            if (UserDataManager.Character.CharacterBase.PlayerCharacter.PhraseDictionary.ContainsKey(PhraseType.Invited) == true)
            {
                thanksMessage = UserDataManager.Character.CharacterBase.PlayerCharacter.PhraseDictionary[PhraseType.Invited];
            }

            SendQuestStateMessage(thanksMessage, completeAction);
            // Set right after sending, without waiting for the reply. Any later Clear call then
            // returns before granting rewards.
            IsCompleted = true;
        }

        private void SendQuestStateMessage(string thanksMessage, Action<bool> completeAction)
        {
            var message = new QuestStateMessage();
            message.Experience = _resultExperience;
            message.Money = _resultMoney;
            // The message always reports Completed, whatever QuestState currently holds.
            message.State = QuestState.Completed;
            message.Message = thanksMessage;
            UserDataManager.QuestNotesClient.SendReplyMessage<bool>(message, completeAction, false);
        }

        /// <summary>
        /// クエスト参加に関するメッセージを取得します。
        /// </summary>
        /// <returns></returns>
        public string GetNotifyMessage()
        {
            // Returns null when joining is allowed, otherwise the message of the first failing
            // check in this order. Administrators always get null.
            if (UserDataManager.User.UserType == UserType.Administrator) return null;

            if (IsCompleted == true)
            {
                if(Scenario.MasterId != UserDataManager.UserId && Scenario.NoReplay == true){
                    return "このクエストは再プレイできません。";
                }                
            }

            if (Scenario.ScenarioType == ScenarioType.Single && UserDataManager.Scene.HasOtherPlayerCharacterOnParty())
            {
                return "このクエストはシングルプレイ専用です。";
            }

            if (UserDataManager.IsInQuest() == true)
            {
                return "他のクエストに参加中です。";
            }

            // The requirement trigger is evaluated against the current character, with an invoker
            // that carries this scenario's id.
            if (Scenario.RequirementTrigger != null)
            {
                var invoker = new EventInvoker() { ScenarioId = Scenario.Id };
                var context = new TriggerContext(UserDataManager.Character);
                context.Invoker = invoker;

                if (Scenario.RequirementTrigger.IsTriggered(context) == false)
                {
                    return "参加条件を満たしていません。";
                }
            }

            if (Scenario.RequirementEvent != null)
            {
                var task = Scenario.CheckScenarioRequirement();
                // Blocks the calling thread until the scenario requirement check finishes.
                task.Wait();
                if (task.Result == true)
                {
                    return "参加条件を満たしていません。";
                }
            }

            if (UserDataManager.Character.CharacterBase.Level < 5 && Scenario.HasPublic == true)
            {
                return "パブリックボードを含むクエストはLV5から参加できます。";
            }

            if (UserDataManager.Character.CharacterBase.PlayerCharacter.IsInPrivate && Scenario.HasPublic == true)
            {
                return "常時プライベートが有効の場合、パブリックボードを含むクエストは参加できません。";
            }

            if (UserDataManager.Character.GetPartyCharactersOrOwn().Where(p => p.IsPartyMember == true).Any() && Scenario.HasPublic == true)
            {
                return "パブリックボードを含むクエストはNPCパーティーメンバーを連れて参加できません。";
            }

            // アイテムが所持数制限を超えているか
            if (UserDataManager.Character.Weight.IsTotalOver() == true)
            {
                return "アイテムが最大所持数を超えているときはクエストを受注できません。";
            }

            return null;
        }

        /// <summary>
        /// A party member costs gold only if all four tests pass: the id does not start with the
        /// user id plus "@", and the character is not a friend, not temporary and is marked as a
        /// party member.
        /// </summary>
        private bool IsRequirePartyCost(Character character)
        {
            if (character.Id.StartsWith(UserDataManager.UserId + "@")) return false;
            if (character.CharacterBase.IsFriend == true) return false;
            if (character.IsTemp == true) return false;
            if (character.IsPartyMember == false) return false;
            return true;
        }

        /// <summary>
        /// クエストの報酬値を取得します。
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RewardData> GetRewards()
        {
            // Base rewards followed by bonuses, both lazy. Enumerating this sets ActualValue on
            // the shared scenario reward objects.
            foreach (var rewardData in GetBaseRewards()) yield return rewardData;
            foreach (var rewardData in GetBonusRewards(UserDataManager.Character.CharacterBase, UserDataManager.Character.Party)) yield return rewardData;
        }

        /// <summary>
        /// クエストの基本報酬値を取得します。
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RewardData> GetBaseRewards()
        {
            // Running total of raw list values, capped at 20. The base reward is yielded first and
            // is outside the cap.
            int exp = 0;
            yield return new RewardData() { Description = "基本点", ActualValue = BaseReward };
            foreach (RewardData rewardData in UserDataManager.ScenarioData.RewardList.Where(p => p.IsSuitable()))
            {
                exp += rewardData.Value;
                if (exp <= 20)
                {
                    rewardData.ActualValue = rewardData.Value;
                    yield return rewardData;
                }
                else
                {
                    // Trims the reward that crosses the cap and stops. Example: values 8, 7, 9
                    // give totals 8, 15, 24, so the third yields 9 minus 4, which is 5, and the
                    // list total is 20.
                    rewardData.ActualValue = rewardData.Value - (exp - 20);
                    yield return rewardData;
                    yield break;
                }
            }
        }

        /// <summary>
        /// クエストのボーナス報酬値を取得します。
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RewardData> GetBonusRewards(CharacterBase characterBase, Party party)
        {
            // The daily bonus applies when there is no earlier clear or the clear falls on a later
            // calendar day. Example: last clear on day 10 at 23:00 and ClearDate on day 11 gives
            // 11 <= 11, so it applies. ClearDate must be non-null.
            if (characterBase.PlayerCharacter.LastQuestClearDate == null || characterBase.PlayerCharacter.LastQuestClearDate.Value.Date.AddDays(1) <= this.ClearDate.Value.Date)
            {
                yield return new RewardData() { Description = "デイリーボーナス", ActualValue = 20 };
            }
            // The new-release bonus applies when the run started within 14 calendar days of
            // publication. StartDate must then be non-null.
            if (Scenario.PublishDate != null && Scenario.PublishDate.Value.Date.AddDays(14) >= this.StartDate.Value.Date)
            {
                yield return new RewardData() { Description = "新着ボーナス", ActualValue = 10 };
            }
            if (this.IsFirstPlay == true)
            {
                yield return new RewardData() { Description = "初見ボーナス", Honor = 1, ActualValue = 10 };
            }
            if (party != null)
            {
                // Counts characters not marked as party members, minus one. Example: three such
                // characters give 2, worth 10 points. One or zero give no bonus.
                var otherPartyMemberCount = party.Character.Where(p => p.IsPartyMember == false).Count() - 1;
                if (otherPartyMemberCount > 0)
                {
                    yield return new RewardData() { Description = "マルチプレイボーナス", ActualValue = otherPartyMemberCount * 5 };
                }
            }
        }

    }
}
