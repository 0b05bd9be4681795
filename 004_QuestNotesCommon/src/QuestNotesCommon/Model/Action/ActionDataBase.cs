/*
 * Represents one use of a skill, an item or a default action by a character, together with its
 * target, dice, hit result and the effects it produces. Load first resolves the user and target
 * characters from the scene, then resolves the effectable data, either from the skill or item
 * container or from the default action factory. Assigning EffectableData rebuilds EffectList and
 * gives each effect a TempId and Parent. Prepare chooses the target, checks validity, applies the
 * user's passive effects and rolls the hit. Run pushes the target and hit result onto every
 * effect, runs the effects and then any reactions, and returns true when the action must be
 * restarted; a caller can then call Restart to rebuild the effect list. Otherwise cost effects and
 * the effect list are appended to ResultEffects, and SetAdditionalResultEffect can add summary
 * effects afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Action.Retriever;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Trigger;
using PhoneGapSharpCore;
using QuestNotesCommon.Model.Entity;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Target;
using QuestNotesCommon.Model.Target;
using QuestNotesCommon.Utility.DefaultFactory;

namespace QuestNotesCommon.Model.Action
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// ActionData・ReactionDataのための共通基底クラス
    /// </summary>
    [DataContract]
    [XmlInclude(typeof(ActionData))]
    [XmlInclude(typeof(ReactionData))]
    public abstract class ActionDataBase : StructuralObjectBase, IActionData, IDicesData, ITargetHolder, ISerializedCloneable
    {
        #region 定数

        /// <summary>将来力値ボーナス
        /// </summary>
        public const int WillAPBonus = 3;

        /// <summary>将来力値値ボーナス
        /// </summary>
        public const int WillValueBonus = 6;

        #endregion

        #region 実装フィールド
        #endregion

        #region 実装プロパティ・メソッド・コンストラクタ

        /// <summary>ログのインデントを取得する
        /// </summary>
        public virtual string GetLogIndent()
        {
            // The base class gives log lines no indent; subclasses can override this to nest their
            // lines.
            return "";
        }

        /// <summary>効果ログのインデントを取得する
        /// </summary>
        public virtual string GetEffectLogIndent()
        {
            // An action whose user id is "@board" writes its effect log lines flush left, while a
            // character's effect lines are indented by four spaces.
            if (CharacterId == "@board")
            {
                return "";
            }
            return "    ";
        }

        /// <summary>コンストラクタ
        /// </summary>
        public ActionDataBase()
        {
            // Every new instance gets a fresh GUID string as its Id, and each collection starts
            // empty so later code can enumerate or add without null checks.
            Id = Guid.NewGuid().ToString();
            Wills = new List<WillType>();
            HitDices = new List<int>();
            ResultEffects = new List<EffectData>();
            // This goes through the Location setter, so LocationX and LocationY hold the
            // coordinates of Location.NoLocation.
            Location = Location.NoLocation;
            // The retriever is bound to this instance. LoadEffectableData recreates it, along with
            // Wills and PinnedEffectDatas, when an instance reaches it with these left null.
            ReactionEffectRetriever = new ReactionEffectRetriever(this);
            PinnedEffectDatas = new Dictionary<string, EffectData>();
        }

        #region 抽象プロパティ

        /// <summary>ヒット結果が特殊な判定が有効かどうか
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public abstract bool IsEnableSpecialHitResult { get; }

        /// <summary>アイテム使用データかどうか
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public abstract bool IsItem { get; }

        /// <summary>スキル使用データかどうか
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public abstract bool IsSkill { get; }

	    #endregion

		#region 結果効果

        /// <summary>結果効果の集合
        /// </summary>
        [DataMember]
        public List<EffectData> ResultEffects { get; set; }
		#endregion
		#region 判定

		#region ダイス目

        /// <summary>ダイス目の集合
        /// </summary>
        [DataMember]
        public List<int> HitDices { get; set; }
		#endregion
        /// <summary>命中値
        /// </summary>
        [DataMember]
        public int HitValue { get; set; }

        /// <summary>行使判定の結果
        /// </summary>
        [DataMember]
        public HitResult HitResult { get; set; }

		/// <summary>行使不能となる状態
        /// </summary>
        protected abstract ConditionType InvalidCondition { get; }
        #endregion

        /// <summary>識別用ID
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>IEffectableDataの識別だけれど内部的にIsSkillなどでの条件分岐を含む
        /// </summary>
        [DataMember]
        public string EffectableDataId { get; set; }

        /// <summary>使用キャラクターID
        /// </summary>
        private string _characterId;

        /// <summary>使用キャラクターID
        /// </summary>
        [DataMember]
        public string CharacterId
        {
            get { return _characterId; }
            set
            {
                // The id is stored first, so LoadCharacter sees the new value. Outside client
                // mode, Character stays unresolved until Load is called.
                _characterId = value;
                if (UserDataManager.IsClientMode)
                {
                    LoadCharacter();
                }
            }
        }

        /// <summary>使用キャラクター
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public Character Character { get; private set; }

        /// <summary>対象キャラクターID
        /// </summary>
        private string _targetCharacterId;

        /// <summary>対象キャラクターID
        /// </summary>
        [DataMember]
        public string TargetCharacterId
        {
            get { return _targetCharacterId; }
            set
            {
                // In client mode the target is resolved at once. An empty id makes
                // LoadTargetCharacter do nothing, so TargetCharacter keeps its previous value.
                _targetCharacterId = value;
                if (UserDataManager.IsClientMode)
                {
                    LoadTargetCharacter();
                }
            }
        }

        /// <summary>対象キャラクター
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public Character TargetCharacter { get; private set; }

        #region 対象関連

        /// <summary>データの名前部分にタップ可能な参照画像の表記を含めた文字列を返す
        /// </summary>
        /// <returns></returns>
        public virtual string GetIconExpression()
        {
            // IsItem is checked before IsSkill, so data flagged as both gets the item tag. Data
            // that is neither, such as a default action, gets an empty string.
            if (IsItem)
            {
                return string.Format("[icon:item:{0}]", EffectableDataId);
            }
            else if (IsSkill)
            {
                return string.Format("[icon:skill:{0}]", EffectableDataId);
            }
            else
            {
                return "";
            }
        }

        /// <summary>対象部位
        /// </summary>
        [DataMember]
        public string TargetParts {
            get; set;
        }

        /// <summary>対象キャラクターのアイテムID
        /// </summary>
        [DataMember]
        public string TargetCharacterItemId { get; set; }
		#endregion
        /// <summary>メッセージ
        /// </summary>
        private string MessageField;

        /// <summary>メッセージ
        /// </summary>
        [DataMember]
        public string Message
        {
            get { return MessageField; }
            set
            {
                // The change notification is raised only when the text actually changes, so
                // assigning the same message again notifies no listeners.
                if (MessageField != value)
                {
                    MessageField = value;
                    this.RaisePropertyChanged(Capitalize.With("Message"));
                }
            }
        }

        /// <summary>アクション時に支援が起動した場合の情報リスト
        /// </summary>
        [DataMember]
        public List<SupportActionData> SupportActions { get; set; }

        /// <summary>場所のX座標
        /// </summary>
        [DataMember]
        public int LocationX { get; set; }

        /// <summary>場所のY座標
        /// </summary>
        [DataMember]
        public int LocationY { get; set; }

        /// <summary>シリアライズ可能な場所
        /// </summary>
        [XmlIgnore]
        public Location Location
        {
            // Location is not stored. Each read builds a new Location from the two serialized
            // integers, and each write splits the value back into them.
            get { return new Location(LocationX, LocationY); }
            set
            {
                LocationY = value.Y;
                LocationX = value.X;
            }
        }

		/// <summary>対象への行使が無効化されるスキルかどうか
        /// </summary>
        public bool IsDisableToObject()
        {
            // Only skills can carry this flag. Items, default actions and a null EffectableData
            // all give false.
            var skill = EffectableData as CharacterSkill;
            if (skill != null && skill.Skill.IsDisableToObject)
            {
                return true;
            }
            return false;
        }

        /// <summary>将来力値の種類
        /// </summary>
        [DataMember]
        public List<WillType> Wills { get; set; }

        /// <summary>生成された行使かどうか
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public bool IsGenerated { get; set; }

        /// <summary>Restartメソッドが使用された
        /// </summary>
        [DataMember]
        public bool IsRestartCalled { get; set; }

        #region 反応

        /// <summary>固定化された効果データ
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public Dictionary<string, EffectData> PinnedEffectDatas { get; set; }

        /// <summary>反応用結果効果抽出クラス
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public ReactionEffectRetriever ReactionEffectRetriever { get; set; }

        /// <summary>実行用の効果一覧
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public IEnumerable<EffectData> EffectList
        {
            get;
            private set;
        }

        /// <summary>TempIdとParentの設定
        /// </summary>
        private void PrepareRunningEffectData(IEnumerable<EffectData> effectDatas, EffectData parent)
        {
            // TempIds encode each effect's position in the tree. For example, top-level effects
            // get "0", "1" and so on, and the second chained child of effect "0" gets "0_1".
            // Parent links let PinEffect walk back up to the root.
            string parentId = "";
            if (parent != null)
            {
                parentId = parent.TempId + "_";
            }

            int index = 0;
            foreach (var effect in effectDatas)
            {
                string effectId = parentId + index;

                effect.TempId = effectId;
                effect.Parent = parent;

                // 生成子の設定
                PrepareRunningEffectData(effect.ChainedEffect, effect);

                index++;
            }
        }
		#endregion
		#region 効果データの関係

		#region Characterを介したプロパティ
        /// <summary>効果対象
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public IEffectableData EffectableData
        {
            get
            {
                return _effectableData;
            }

            set
            {
                if (value != null)
                {
                    _effectableData = value;

                    // Assigning new data replaces EffectList with CloneList of that data's list
                    // and numbers it again. Assigning null clears only the backing field, so
                    // EffectList keeps the previous data's effects.
                    EffectList = value.EffectList.CloneList();
                    PrepareRunningEffectData(EffectList, null);
                }
                else
                {
                    _effectableData = null;
                }
            }
        }

		#endregion
		#endregion

		#region Target

		/// <summary>対象選択時に発生するイベント
        /// </summary>
		public event EventHandler TargetSelected;

        /// <summary>TargetSelectedに登録されたイベント検知メソッドを実行する。
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnTargetSelected(EventArgs e)
        {
            // The null check covers the case where no handler is subscribed to TargetSelected.
            if (TargetSelected != null)
            {
                TargetSelected(this, e);
            }
        }

        #endregion

        /// <summary>対象自身のサムネイルURL
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public string ThumbnailUri
        {
            get
            {
                // This requires EffectableData to be set; it is read without a null check.
                return EffectableData.ThumbnailImageUri.ToUrlString();
            }
        }

        /// <summary>対象自身の名前
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public string Name
        {
            get
            {
                return EffectableData.Name;
            }
        }

        /// <summary>結果直前に追加処理として必要な効果を列挙する
        /// </summary>
        private IEnumerable<EffectData> CreateRequireEffects()
        {
            // The cost effects are produced lazily and are evaluated only when SetResultEffect
            // enumerates them. Will, HP and SP costs apply only when the hit did not fail. For
            // example, two chosen wills plus a skill whose Will is 1 produce one UseWill effect of
            // 3.
            int willCount = Wills.Count;
            if (!HitResult.IsFailed())
            {
                if (IsSkill)
                {
                    // The cast relies on IsSkill meaning the data is a CharacterSkill.
                    willCount += (EffectableData as CharacterSkill).Skill.Will;
                }

                if (willCount != 0)
                {
                    // 将来力値消費
                    var willEffect = EffectData.CreateInvisibleEffect(EffectType.UseWill, CharacterId, willCount);
                    yield return willEffect;
                }

                if (HP != 0)
                {
                    // 消費HP
                    var damageEffect = EffectData.CreateInvisibleEffect(EffectType.Damage, CharacterId, HP);
                    yield return damageEffect;
                }

                if (SP != 0)
                {
                    var damageEffect = EffectData.CreateInvisibleEffect(EffectType.DamageSP, CharacterId, SP);
                    yield return damageEffect;
                }
            }

            // The AP cost sits outside the failure check, so it is charged even on a failed hit
            // whenever the scene is active.
            if (UserDataManager.IsActiveScene && AP != 0)
            {
                // 消費AP
                var damageEffect = EffectData.CreateInvisibleEffect(EffectType.DamageAP, CharacterId, AP);
                yield return damageEffect;
            }
        }

        /// <summary>消費HP
        /// </summary>
        public int HP
        {
            get
            {
                // Only skills have an HP cost; items and default actions report 0.
                if (IsSkill)
                {
                    return (EffectableData as CharacterSkill).HP;
                }

                return 0;
            }
        }

        /// <summary>消費SP
        /// </summary>
        public int SP
        {
            get
            {
                // A single SP will waives the whole SP cost. For example, SP 4 with one SP will
                // gives 0, and with no SP will gives 4.
                int result = EffectableData.SP;
                if (Wills.Where(p => p == WillType.SP).Any())
                {
                    return 0;
                }

                return result;
            }
        }

        /// <summary>消費AP
        /// </summary>
        public int AP
        {
            get
            {
                // Each AP will lowers the cost by WillAPBonus, and the result is clamped at zero.
                // For example, AP 5 with two AP wills gives 5 - 6 = -1, which is returned as 0.
                int result = EffectableData.AP;
                result -= WillAPBonus * Wills.Where(p => p == WillType.AP).Count();
                if (result < 0)
                {
                    return 0;
                }

                return result;
            }
        }

        /// <summary>行使を再開始する
        /// </summary>
        public void Restart()
        {
            // Restart forces Hit without calling IsValid and without rolling new dice. The
            // special-pattern check runs again on the existing HitDices. Restart does not call
            // SetTargetToEffect itself; Run does that as its first step.
            HitResult = HitResult.Hit;
            if (IsEnableSpecialHitResult)
            {
                SetHitResultIfSpecial();
            }
            EffectList = EffectableData.EffectList.CloneList();
            PrepareRunningEffectData(EffectList, null);
            ResultEffects.Clear();
            ApplyOwnEffect();
        }

        /// <summary>行使不可能に設定された場合の処理
        /// </summary>
        private void ApplyDisable()
        {
            // The flag is applied to every effect in the list, including chained ones.
            if (IsDisableToObject())
            {
                EffectUtility.RecurrenceChange(EffectList,p=>p.IsDisableToObject = true);
            }
        }

        /// <summary>結果用データ作成前の準備
        /// </summary>
        public void Prepare()
        {
            // 対象設定
            SetTargetEach();
            // The target is chosen before the validity check. IsValid also refreshes revisions, so
            // the AP and range values used later are current. Passive effects are applied before
            // the hit check, so they can influence it.
            HitResult = IsValid();

            // 自分への効果の効果を反映する
            ApplyOwnEffect();

            // ヒット判定
            if (HitResult.IsHit())
            {
                // The roll happens only when IsValid returned a hit. SetHitResult can still turn
                // it into a target or range failure, and in that case no dice are rolled.
                SetHitResult();
            }
        }

        /// <summary>結果に登録する
        /// </summary>
        private void SetResultEffect()
        {
            // 結果効果追加
            ResultEffects.AddRange(CreateRequireEffects());
            // The cost effects are added before the action's own effects in ResultEffects.
            ResultEffects.AddRange(EffectList);
        }

        /// <summary>結果効果を適用する
        /// </summary>
        /// <returns>再実行が必要な場合はtrue</returns>
        private bool RunEffect(IActionData targetActionData = null)
        {
            // Support effects are applied to the list before any effect runs. The loop does not
            // stop at the first effect that asks for a re-run; every such effect is pinned, and
            // the method returns true if any effect asked.
            bool result = false;
            EffectUtility.ApplySupportEffect(
                EffectList,
                Character,
                this,
                targetActionData);
            foreach (var targetEffect in EffectList)
            {
                var effectResult = targetEffect.RunEffect(this,targetActionData);
                if (effectResult)
                {
                    PinEffect(targetEffect);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>汎用結果効果を列挙する
        /// </summary>
        public void SetAdditionalResultEffect()
        {
            // The additional effects are built partly from the current contents of ResultEffects,
            // so this belongs after Run has filled the list.
            ResultEffects.AddRange(CreateAdditionalResultEffect());
        }

        /// <summary>汎用結果効果を列挙する
        /// </summary>
        private IEnumerable<EffectData> CreateAdditionalResultEffect()
        {
            // A skill with a limit type first yields an interrupt effect carrying the user, the
            // skill id and the limit type. The effects from ResultEffectCreator follow it.
            if (IsSkill)
            {
                var skill = EffectableData as CharacterSkill;
                if (skill.Skill.SkillLimitType != SkillLimitType.None)
                {
                    yield return DefaultEffectFactory.CreateSkillInterruptEffect(
                        CharacterId,
                        skill.Skill.Id,
                        skill.Skill.SkillLimitType);
                }
            }

            var resultEffectCreator = new ResultEffectCreator();
            foreach (var effect in resultEffectCreator.Create(ResultEffects))
            {
                yield return effect;
            }
        }

		/// <summary>行動値
        /// </summary>
        /// <returns></returns>
        public int GetActualInitiative()
        {
            // Speed outweighs agility, and agility outweighs the initiative revision. For example,
            // speed 3, agility bonus 5 and initiative 12 give 3000 + 50 + 12 = 3062.
            int agility = Character.GetStatusBonusValue(Statuses.Agility);

            // 速度 * 1000(最大)、Agility * 10(最大)、InitativeRevision(-999 ～ 999)
            return GetSpeed() * 1000 + agility * 10 + Character.Initiative;
        }

		#endregion

        /// <summary>速さ
        /// </summary>
        /// <returns></returns>
        public int GetSpeed()
        {
            // Each Speed will adds 1. For example, status speed 2, one Speed will, a revision of 1
            // and a data speed of 0 give 4. Without effectable data the speed is 0.
            if (EffectableData != null)
            {
                return Character.GetStatusValue(Statuses.Speed) +
                    Wills.Where(p2 => p2 == WillType.Speed).Count() +
                    EffectableData.RevisionData.Speed +
                    EffectableData.Speed;
            }

            return 0;
        }

        /// <summary>行使結果を設定する
        /// </summary>
        private void SetHitResult()
        {
            // HasValidTarget replaces the hit result, so a target or range failure ends the roll
            // here.
            HitResult = HasValidTarget();


            if (HitResult.IsFailed())
            {
                // 判定失敗なら何もしない
                return;
            }

            SetHitValue();
        }

        /// <summary>命中値を設定する
        /// </summary>
        private void SetHitValue()
        {
            // Without a user character, HitValue and HitDices keep their previous values.
            if (Character != null)
            {
                // 3D6に追加ダイスと将来力値ボーナスを加える
                List<int> dices = DiceUtility.Rolls(6, 3);

                // The fixed bonus and the extra dice count start from the character's revision,
                // and a skill adds its own values. For example, fixed 2, rolls 4, 5, 1, one extra
                // die of 3 and one Hit will give dice 4, 5, 1, 3, 6, which sum to 19, so HitValue
                // is 21.
                int fixedValue = Character.RevisionData.Hit;
                int hitDice = Character.RevisionData.HitDice;

                var skill = EffectableData as CharacterSkill;
                if (skill != null)
                {
                    fixedValue += skill.Hit;
                    hitDice += skill.HitDice;
                }

                dices.AddRange(DiceUtility.Rolls(6, hitDice));
                // Each Hit will adds a flat WillValueBonus entry to the dice list, so it shows in
                // HitDices and is part of the special-pattern check.
                dices.AddRange(
                    Wills.Where(p =>
                        p == WillType.Hit
                    ).Select(p =>
                        WillValueBonus
                ));

                HitValue = fixedValue + dices.Sum();

                HitDices = dices;

                if (IsEnableSpecialHitResult)
                {
                    SetHitResultIfSpecial();
                }
            }
        }

        /// <summary>ダイス目が予め定められたパターンの場合は結果を上書きする
        /// </summary>
        private void SetHitResultIfSpecial()
        {
            // A pattern result other than None overrides the current hit result. After that, a
            // Fumble condition forces Fumble with a one-in-two chance, even over a special result.
            // This reads Character without a null check.
            var hitResult = DiceUtility.GetDiceResult(HitDices);
            if (hitResult != HitResult.None)
            {
                HitResult = hitResult;
            }

            if (Character.HasCondition(ConditionType.Fumble))
            {
                if (UserDataManager.Random.Next(2) == 0)
                {
                    HitResult = HitResult.Fumble;
                }
            }
        }

		#region 対象者絡みのロジック

		/// <summary>対象のキャラクター指定を必要とする行使かどうか判定する
        /// </summary>
        /// <returns></returns>
        private bool IsRequireTargetCharacterAction()
        {
            return !EffectUtility.RecurrenceCheck(EffectList, p => !p.IsRequireTargetCharacter);
        }
		#endregion

        #region その他

        /// <summary>アイテムの場合、使用メッセージを送信する
        /// </summary>
        public void SendMessageIfUseItem()
        {
            // Only consumable UseItem items send the message. The acting character's id goes into
            // TargetCharacterId.
            if (EffectableData is CharacterItem &&
                ((CharacterItem)EffectableData).Item.ItemType == ItemType.UseItem)
            {
                var itemMessage = new ItemMessage();
                itemMessage.ItemMessageType = ItemMessageType.Use;
                itemMessage.CharacterItemId = EffectableDataId;
                itemMessage.TargetCharacterId = this.CharacterId;
                UserDataManager.QuestNotesClient.SendMessage(itemMessage, true);
            }
        }

        /// <summary>消耗品だったアイテムを所持アイテムに戻す
        /// </summary>
        private void ReturnCharacterItem()
        {
            // This undoes DeleteUsingItem: it clears the temporary-delete flag and puts the item
            // back in the local player's item list.
            var item = EffectableData as CharacterItem;
            if (item != null && item.Item.ItemType == ItemType.UseItem)
            {
                item.IsTempDelete = false;
                UserDataManager.Character.CharacterBase.CharacterItem.Add(item);
            }
        }

        /// <summary>消耗品使用キャンセルメッセージを送信する
        /// </summary>
        private void SendUseCancelMessage()
        {
            var item = EffectableData as CharacterItem;
            if (item != null && item.Item.ItemType == ItemType.UseItem)
            {
                var itemMessage = new ItemMessage();
                itemMessage.ItemMessageType = ItemMessageType.UseCancel;
                itemMessage.CharacterItemId = EffectableDataId;
                itemMessage.TargetCharacterId = this.CharacterId;
                UserDataManager.QuestNotesClient.SendMessage(itemMessage, true);
            }
        }

        /// <summary>消耗品使用時のメッセージ取り消しを処理する
        /// </summary>
        public void CancelUseItem()
        {
            // The two steps are independent. Only the board event notifier sends the cancel
            // message, and only the local player's own action gets its item back.
            if (
                (EffectableData is CharacterItem) &&
                 UserDataManager.IsBoardEventNotifier)
            {
                SendUseCancelMessage();
            }

            if (CharacterId == UserDataManager.Character.Id)
            {
                ReturnCharacterItem();
            }
        }

        /// <summary>失敗する可能性があるかどうか
        /// </summary>
        /// <returns></returns>
        public bool CanFail()
        {
            // When this is false, HasValidTarget reports Hit without checking the target or the
            // range. This happens when there is no data, the effect list is empty, or the target
            // covers all directions.
            return
                EffectableData != null &&
                EffectList.Any() &&
                !EffectableData.IsAllDirectionTargetEffect();
        }

        /// <summary>対象が存在した場合にTrue
        /// </summary>
        public HitResult HasValidTarget(ILocationContainer locationContainer = null)
        {
            // Without an explicit container, the current scene supplies positions and attendees.
            if (locationContainer == null)
            {
                locationContainer = UserDataManager.Scene;
            }

            // 対象
            var targetCharacter =
                TargetCharacter ??
                locationContainer.GetAttendCharactersByLocation(Location).FirstOrDefault();

            // A missing user fails before CanFail is checked, so even an action that cannot fail
            // gives FailedByObject without a character. Without a resolved target, the first
            // character standing at Location is used.
            if (Character == null)
            {
                return HitResult.FailedByObject;
            }

            if (!CanFail())
            {
                return HitResult.Hit;
            }

            if (targetCharacter == null && IsRequireTargetCharacterAction())
            {
                // キャラクター指定必須なのに対象キャラクターがいない場合
                return HitResult.FailedByObject;
            }

            // 効果状況
            int distance = locationContainer.GetDistance(Character.Id, this);
            // A self-only action needs the chosen target to be the user itself, and its range is
            // not checked. Any other action fails when the distance from the user does not suit
            // the computed range.
            if (EffectableData.TargetSpecialType == TargetType.Own)
            {
                if (Character != targetCharacter)
                {
                    return HitResult.FailedByObject;
                }
            }
            else if (!GetActionRange().IsSuit(distance))
            {
                return HitResult.FailedByRange;
            }

            return HitResult.Hit;
        }

        /// <summary>最短射程計算
        /// </summary>
        /// <returns></returns>
        private int GetMinRange()
        {
            // The revision is skipped for fixed ranges and for self-target data. For example,
            // MinRange 1 with a revision of 1 gives 2, and with IsRangeFixed it stays 1.
            int result = EffectableData.MinRange;
            if (!EffectableData.IsRangeFixed && EffectableData.TargetSpecialType != TargetType.Own)
            {
                result += Character.RevisionData.MinRange;
            }

            return result;
        }

        /// <summary>射程計算
        /// </summary>
        /// <returns></returns>
        private int GetRange()
        {
            // Unlike the minimum range, this revision is skipped only for fixed ranges. For
            // example, Range 3 with a revision of +2 gives 5.
            int result = EffectableData.Range;

            if (!EffectableData.IsRangeFixed)
            {
                result += Character.RevisionData.Range;
            }

            return result;
        }

        /// <summary>アクション効果の射程を取得する
        /// </summary>
        /// <returns></returns>
        public Model.Target.Range GetActionRange()
        {
            // The maximum range is passed first and the minimum second.
            return new Model.Target.Range(GetRange(), GetMinRange());
        }

        /// <summary>対象が全く不明かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsTargetUnknown()
        {
            // A visible user is never unknown. A hidden user counts as unknown only when the data
            // consists of movement effects alone.
            if (Character.BoardObject.IsVisible)
            {
                return false;
            }
            return EffectableData.IsOnlyMoveEffet();
        }

        /// <summary>
        /// The first non-null range found is kept for the rest of this instance's life, because
        /// only this method writes the field. A null result is computed again on the next call.
        /// </summary>
        public Model.Target.Range GetTargetRange()
        {
            if (_taretRange != null)
            {
                return _taretRange;
            }

            // Chained effects are flattened so nested Target effects are found too. Only
            // RangeTarget entries are considered, and the first one that gives a range wins.
            var rangeTargets = EffectList.Flaten(p => p.ChainedEffect).Where(p =>
                p.ClientEffectType == EffectType.Target
            ).Select(p =>
                p.GetEffect()
            ).OfType<TargetEffect>().SelectMany(p =>
                p.Targets
            ).OfType<RangeTarget>();

            _taretRange = rangeTargets.Select(p => p.GetTargetRange()).WithoutNull().FirstOrDefault();
            return _taretRange;
        }

		/// <summary>
        /// 対象を指定する
        /// </summary>
        /// <param name="targetId">対象キャラクターID</param>
        /// <param name="location">対象場所</param>
        public abstract void SelectTarget(string targetId, Location location);

        /// <summary>
        /// 指定キャラクターの座標を取得する
        /// </summary>
        public void SetTargetLocation(ILocationContainer locationContainer = null)
        {
            // The location is looked up only when TargetCharacter is resolved. If the container
            // has no position for that id, Location is left as it was.
            if (TargetCharacter != null)
            {
                if (locationContainer == null)
                {
                    locationContainer = UserDataManager.Scene;
                }

                var locationItem = locationContainer.GetLocation(TargetCharacterId);
                if (locationItem.HasValue)
                {
                    Location = locationItem.Value;
                }
            }
        }

        /// <summary>行使の対象を設定する
        /// </summary>
        public void SetTargetEach(ILocationContainer locationContainer = null)
        {
            if (locationContainer == null)
            {
                locationContainer = UserDataManager.Scene;
            }

            // Non-skill data, a skill whose Skill is null, and a self-target skill all make the
            // user the target, replacing any target set earlier.
            if (EffectableData != null)
            {
                var skill = EffectableData as CharacterSkill;
                if (skill == null || skill.Skill == null || skill.Skill.TargetSpecialType == TargetType.Own)
                {
                    // スキル以外や自分対象のスキルは自分を対象にする
                    TargetCharacterId = CharacterId;
                }
            }

            // With no target id, the target is picked from the characters at Location. Ordering by
            // the knocked-out flag puts false before true, so standing characters are chosen
            // first. With a target id, the target's current position replaces Location.
            if (string.IsNullOrEmpty(TargetCharacterId))
            {
                // 場所にいるキャラクターのうち、ノックアウトされていないキャラクターを優先して対象にする
                var targetCharacter = locationContainer.GetAttendCharactersByLocation(Location).
                    OrderBy(p=>p.IsKnockedOut()).FirstOrDefault();
                if (targetCharacter != null)
                {
                    TargetCharacterId = targetCharacter.Id;
                }
            }
            else
            {
                SetTargetLocation(locationContainer);
            }
            // The chosen target and location are copied into every effect before the action runs.
            SetTargetToEffect();
        }

        private void SetTargetToEffect()
        {
            // Every effect in the tree, including chained ones, gets the current hit result,
            // target and location. Run calls this again so the effects see the final hit result.
            EffectUtility.RecurrenceChange(EffectList, (EffectData effect) =>
            {
                effect.HitResult = HitResult;

                effect.TargetCharacterId = TargetCharacterId;
                effect.Location = Location;
            });
        }

        /// <summary>所持アイテム使用行使アイテムデータを一時削除(使用)状態にする
        /// </summary>
        protected void DeleteUsingItem()
        {
            // Every client marks the consumable as temporarily deleted. Only the acting player's
            // own list drops it from view, and CancelUseItem reverses both steps.
            if (EffectableData is CharacterItem)
            {
                var targetItem = EffectableData as CharacterItem;
                if (targetItem.Item.ItemType == ItemType.UseItem)
                {
                    targetItem.IsTempDelete = true;
                    if (CharacterId == UserDataManager.Character.Id)
                    {
                        // 表示を消す
                        UserDataManager.Character.CharacterBase.CharacterItem.Remove(targetItem);
                    }
                }
            }
        }

        /// <summary>
        /// 行使する
        /// </summary>
        public void Activate()
        {
            // With a target already set, the item is consumed and TargetSelected fires. Without
            // one, this action is registered as the pending request so a target can be chosen
            // later through SelectTarget.
            if (!string.IsNullOrEmpty(TargetCharacterId))
            {
                DeleteUsingItem();
                OnTargetSelected(new EventArgs());
            }
            else
            {
                // 対象未指定の場合は対象選択を要求する
                UserDataManager.ActionManager.TargetRequest.RequestAction = this;
            }
        }

        #region 実行

        /// <summary>補正値を更新する
        /// </summary>
        public void RefreshRevision()
        {
            // Revisions are recomputed from the user, and then the user's passive action-support
            // effects adjust EffectableData.RevisionData. IsValid calls this before its own
            // checks.
            if (EffectableData != null)
            {
                EffectableData.RefreshRevision(Character);
                ApplyActionSupportEffect();
            }
        }

        /// <summary>行使に対する支援を行使に補正する
        /// </summary>
        private void ApplyActionSupportEffect()
        {
            // The trigger context uses this action as both the action and the target action, so
            // only supports that trigger on this action adjust it.
            EffectUtility.RecurrenceTriggeredAction<ActionSupportEffect>(
                Character.GetPassiveEffects().ToList(),
                (effectData, effect) =>
                {
                    effect.SetRevision(Character, EffectableData.RevisionData);
                },
                new TriggerContext(Character)
                {
                    TargetActionData = this,
                    ActionData = this
                });
        }
        #endregion

        /// <summary>行使可能な状態かどうか判定する
        /// </summary>
        /// <returns></returns>
        public HitResult IsValid()
        {
            // Without a user character every check is skipped and the action is valid. Otherwise
            // the checks run in order and the first failing one decides the result.
            if (Character != null)
            {
                RefreshRevision();
                if (Character.IsKnockedOut())
                {
                    // ノックダウン状態では行使不可能
                    return HitResult.FailedByCondition;
                }
                if (Character.HasCondition(InvalidCondition))
                {
                    return HitResult.FailedByCondition;
                }
                if (Wills.Count != 0 && Character.HasCondition(ConditionType.Will))
                {
                    // 将来力値使用不能
                    return HitResult.FailedByCondition;
                }

                int willCost = 0;
                if (IsSkill)
                {
                    var skill = EffectableData as CharacterSkill;
                    if (skill != null && skill.Skill != null)
                    {
                        if (Character.HasCondition(ConditionType.Skill))
                        {
                            // スキル制限
                            return HitResult.FailedByCondition;
                        }

                        // 活性化状態ではない
                        if (!skill.IsAvailable())
                        {
                            return HitResult.FailedByCondition;
                        }

                        if (skill.Skill.IsSpell && Character.HasCondition(ConditionType.Spell))
                        {
                            // 魔法使用不能
                            return HitResult.FailedByCondition;
                        }
                        if (!skill.Skill.IsSpell && Character.HasCondition(ConditionType.Arts))
                        {
                            // 武器戦闘用技能使用不能
                            return HitResult.FailedByCondition;
                        }

                        // Only a current SP that is already negative fails this check; the skill's
                        // cost is not compared here. Any SP will lets the skill pass.
                        if (skill.SP != 0 && Character.CurrentSP < 0)
                        {
                            // 将来力値消費ならOK
                            if (!Wills.Where(p => p == WillType.SP).Any())
                            {
                                // SP不十分
                                return HitResult.FailedBySP;
                            }
                        }

                        willCost = skill.Skill.Will;
                    }
                }

                // This check applies only in an active scene. For example, maximum AP 10 with 8
                // already spent and a cost of 3 gives 11 > 10, which returns FailedByAP.
                if (AP != 0 && Character.DamageAP + AP > Character.RevisionData.AP && UserDataManager.IsActiveScene)
                {
                    // AP不十分
                    return HitResult.FailedByAP;
                }

                // The chosen wills and the skill's own Will cost must fit within the remaining
                // wills. For example, two wills plus a cost of 1 against 2 remaining fails with
                // FailedByWill.
                if (Wills.Count + willCost > Character.RemainWill)
                {
                    // 将来力値不十分
                    return HitResult.FailedByWill;
                }
            }

            return HitResult.Hit;
        }

        /// <summary>Invokeメソッド
        /// </summary>
        /// <param name="targetAction">切替対象の行使</param>
        public void Invoke(Action<ActionDataBase> selected = null, ActionData targetAction = null)
        {
            // This delegates to the effectable data with the user's id and the optional callback
            // and target action.
            EffectableData.Invoke(CharacterId, selected, targetAction);
        }

        /// <summary>対象となる行使の対象キャラクターID一覧
        /// </summary>
        public IEnumerable<string> GetTargetedCharacterId(IActionData targetAction = null)
        {
            // The direct target comes first, then the ids from every Target effect when a user
            // exists. Distinct removes repeats, such as the direct target also being listed by an
            // effect.
            var targetCharacterIds = new List<string>();
            if (!string.IsNullOrEmpty(TargetCharacterId))
            {
                targetCharacterIds.Add(TargetCharacterId);
            }

            if (Character != null)
            {
                EffectUtility.RecurrenceTriggeredAction<TargetEffect>(
                    EffectList,
                    (effectData, effect) =>
                    {
                        var result = effect.GetTargetResult(TargetCharacterId, Location, targetAction, this);

                        targetCharacterIds.AddRange(result.TargetCharacterIds);
                    },
                    new TriggerContext(Character) { TargetActionData = this, ActionData = this });
            }
            return targetCharacterIds.Distinct();
        }
        #endregion

        /// <summary>
        /// A task that has already completed sets EffectableData synchronously and is returned as
        /// is. Otherwise the returned continuation completes once the data is set. A missing skill
        /// becomes an empty placeholder whose Skill is not null.
        /// </summary>
        private Task LoadSkill()
        {
            var task = DataContainerManager.CharacterSkillContainer.GetOrLoadAsync(EffectableDataId);
            if (task.IsCompleted)
            {
                EffectableData = task.Result ?? new CharacterSkill() { Skill = new Skill() };
                return task;
            }
            else
            {
                return task.ContinueWithHandled((p) =>
                {
                    if (p.Result != null)
                    {
                        EffectableData = p.Result;
                    }
                    else
                    {
                        EffectableData = new CharacterSkill() { Skill = new Skill() };
                    }
                });
            }
        }

        /// <summary>
        /// This mirrors LoadSkill: a missing item becomes a placeholder CharacterItem with an empty
        /// Item.
        /// </summary>
        private Task LoadItem()
        {
            var task = DataContainerManager.CharacterItemContainer.GetOrLoadAsync(EffectableDataId);
            if (task.IsCompleted)
            {
                EffectableData = task.Result ?? new CharacterItem() { Item = new Item() };
                return task;
            }
            else
            {
                return task.ContinueWithHandled((p) =>
                {
                    if (p.Result != null)
                    {
                        EffectableData = p.Result;
                    }
                    else
                    {
                        EffectableData = new CharacterItem() { Item = new Item() };
                    }
                });
            }
        }

        /// <summary>
        /// The characters are resolved before the data, so code that runs when EffectableData is
        /// assigned can already see them. The returned task completes when EffectableData is set.
        /// </summary>
        public Task Load()
        {
            LoadCharacter();
            LoadTargetCharacter();
            return LoadEffectableData();
        }

        private void LoadTargetCharacter()
        {
            if (!string.IsNullOrEmpty(TargetCharacterId))
            {
                var attendCharacters =
                    UserDataManager.Scene.GetAttendCharacters(true, true);
                TargetCharacter = attendCharacters.Find(TargetCharacterId);
            }
        }

        private void LoadCharacter()
        {
            // The "@board" user is taken from the character container rather than from the scene's
            // attending characters.
            if (CharacterId == "@board")
            {
                Character =
                    DataContainerManager.CharacterContainer.Get(CharacterId);
            }
            else
            {
                var attendCharacters =
                    UserDataManager.Scene.GetAttendCharacters(true, true);
                Character = attendCharacters.Find(CharacterId);
            }
        }

        /// <summary>読み込み後のデータ生成前の整備を行う
        /// </summary>
        private Task LoadEffectableData()
        {
            // These guards restore the collections and the retriever that the constructor normally
            // creates, for instances that reach this point with them null.
            if (Wills == null)
            {
                Wills = new List<WillType>();
            }
            if (ReactionEffectRetriever == null)
            {
                ReactionEffectRetriever = new ReactionEffectRetriever(this);
            }

            if (PinnedEffectDatas == null)
            {
                PinnedEffectDatas = new Dictionary<string, EffectData>();
            }

            // Skill is checked before item. Any other action receives a default action
            // synchronously and returns an already-finished task.
            if (IsSkill)
            {
                return LoadSkill();
            }
            else if (IsItem)
            {
                return LoadItem();
            }
            else
            {
                // 既定の行使
                EffectableData = DefaultActionFactory.GetDefaultAction(this);

                return TaskUtility.True;
            }
        }

        /// <summary>行使データを実行する
        /// </summary>
        /// <returns>再実行が必要な場合はtrue</returns>
        public bool Run(IActionData actionData = null)
        {
            // The effects are synchronized first, so the final hit result and target reach them.
            // Effects run only on a hit, and a request to re-run sets IsRestartCalled and returns
            // before any results are recorded.
            SetTargetToEffect();

            if (HitResult.IsHit())
            {
                if (RunEffect(actionData))
                {
                    IsRestartCalled = true;
                    return true;
                }
            }

            // Generated actions do not trigger reactions. Each reaction runs in turn; one that
            // asks for a restart ends the run before its results are added. Otherwise its
            // ResultEffects are appended before this action's own effects.
            if (!IsGenerated)
            {
                // 反応型
                var retriever = new ActionDetectEffectRetriever(this, actionData);
                var reactions = retriever.CreateReactions();
                foreach (var reaction in reactions)
                {
                    // 反応効果
                    var result = reaction.Run(this);
                    if (result)
                    {
                        IsRestartCalled = true;
                        return true;
                    }
                    ResultEffects.AddRange(reaction.ResultEffects);
                }
            }

            // This is reached on a hit and on a failure, so a failed action still records its AP
            // cost when the scene is active.
            SetResultEffect();
            return false;
        }

        /// <summary>自身効果適用
        /// </summary>
        public void ApplyOwnEffect()
        {
            // Disabling runs even without a user. The user's passive effects are retargeted at the
            // user and run with this action as both the action and the target action.
            ApplyDisable();
            if (Character == null)
            {
                return;
            }
            var ownActions = Character.GetPassiveEffects().ToList();
            EffectUtility.RecurrenceChange(ownActions, effect =>
            {
                effect.TargetCharacterId = CharacterId;
            });

            foreach (var effect in ownActions)
            {
                effect.RunEffect(this, this);
            }
        }

        #region 固定化効果データ

        /// <summary>効果データを固定する
        /// </summary>
        /// <param name="effectData"></param>
        private void PinEffect(EffectData effectData)
        {
            // Effects without a TempId are not pinned. Otherwise the effect and each of its
            // ancestors are stored by TempId; for example, pinning "0_1" also pins "0".
            if (string.IsNullOrEmpty(effectData.TempId))
            {
                return;
            }

            var current = effectData;
            while (current != null)
            {
                PinnedEffectDatas[current.TempId] = current;
                current = current.Parent;
            }
        }
        #endregion

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool IsCheck() { return true; }

        /// <summary>
        /// This is the backing field for EffectableData; its setter also rebuilds EffectList.
        /// </summary>
        private IEffectableData _effectableData;
        /// <summary>
        /// This is the cache for GetTargetRange.
        /// </summary>
        private Model.Target.Range _taretRange;
    }
}
