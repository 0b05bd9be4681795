/*
 * Builds actions, either from a character's choice or from a bare list of effects, and runs them
 * once a target is known. Create wraps loose effects in an empty skill so they travel like a
 * skill's effects. SelectTarget stores the target and then picks one of three paths. In an active
 * scene it raises the target-selected event. If the target needs no active scene, it runs the
 * action at once through Invoke. Otherwise, when the actor is the operated character, it asks for
 * confirmation and passes the action to ActionManager.Activate.
 */
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.View;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Action
{
	/// <summary>
	/// アクションのデータを表すクラスです。
	/// </summary>
	[DataContract]
	public class ActionData : ActionDataBase
	{
		/// <summary>
		/// ボードイベントに起因する効果であることが指定されたキャラクターのIDを表します。
		/// </summary>
		/// <remarks>
		/// 呼び出していたスキルからボードイベントを呼び出し、
		/// スキルの効果を実行する場合などに指定することができます。
		/// </remarks>
		public const string BoardEffectCharacterId = "@board";

		/// <summary>
		/// アクションタイプを取得または設定します。
		/// </summary>
		[DataMember]
		public ActionType ActionType { get; set; }

		/// <summary>
		/// アクションの発動を拒否する要因となる効果のコレクションを取得します。
		/// </summary>
		[XmlIgnore]
		public List<DenyEffect> DenyEffects { get; set; }

		/// <summary>
		/// 新しいインスタンスを作成します。
		/// </summary>
		public ActionData()
		{
			// Starts as an empty list, so code that reads deny effects never gets null, even
			// though the property is not serialized.
			this.DenyEffects = new List<DenyEffect>();
		}

		/// <summary>
		/// 新しいアクションのインスタンスを効果から作成します。
		/// </summary>
		/// <param name="targetCharacterId">ターゲットとなるキャラクターID。</param>
		/// <param name="location">ターゲットの候補となるボード位置。</param>
		/// <param name="effects">効果のコレクション。</param>
		/// <returns>新しいアクションデータ。</returns>
		public static ActionData Create(string targetCharacterId, Location location, IEnumerable<EffectData> effects)
		{
			// Uses the "@board" marker as the actor; StatusChangeEventInvoker.Invoke later swaps
			// this marker for the operator's ID when an operator ID is given.
			return Create(BoardEffectCharacterId, targetCharacterId, location, effects);
		}

		/// <summary>
		/// 新しいアクションのインスタンスを効果から作成します。
		/// </summary>
		/// <param name="characterId">キャラクターID。</param>
		/// <param name="targetCharacterId">ターゲットとなるキャラクターID。</param>
		/// <param name="location">ターゲットの候補となるボード位置。</param>
		/// <param name="effects">効果のコレクション。</param>
		/// <returns>新しいアクションデータ。</returns>
		public static ActionData Create(string characterId, string targetCharacterId, Location location, IEnumerable<EffectData> effects)
		{
			// The hit result is fixed to Hit and ActionType to None, so IsSkill, IsItem and
			// IsEnableSpecialHitResult are all false for actions built here.
			var action = new ActionData
			{
				HitResult = HitResult.Hit,
				TargetCharacterId = targetCharacterId,
				Location = location,
				CharacterId = characterId,
				ActionType = ActionType.None
			};

			// The effects are copied once with ToList into a bare Skill inside a CharacterSkill,
			// so a lazy sequence is enumerated here and not at run time.
			var ch = new CharacterSkill();
			ch.Skill = new Skill();
			ch.Skill.EffectList = effects.ToList();
			action.EffectableData = ch;

			return action;
		}

		/// <summary>
		/// アクションがスキルによるものであるかどうかを表す値を取得します。
		/// </summary>
		public override bool IsSkill => this.ActionType == ActionType.Skill;

		/// <summary>
		/// アクションがアイテムの利用によるものであるかどうかを表す値を取得します。
		/// </summary>
		public override bool IsItem => this.ActionType == ActionType.Item;

		/// <summary>
		/// 特殊な結果の発生が有効であるかどうかを表す値を取得します。
		/// </summary>
		public override bool IsEnableSpecialHitResult => this.ActionType == ActionType.Attack || this.ActionType == ActionType.Skill;

		/// <summary>
		/// 通常アクションを実行します。
		/// </summary>
		/// <param name="isTargetOwn">対象者がパーティーキャラクターかどうかを表す値。</param>
		public void NormalAction(bool isTargetOwn)
		{
			if (isTargetOwn)
			{
				// When the target is in the party, the acting character targets itself with no
				// board location and goes straight to SelectTarget.
				SelectTarget(this.CharacterId, Location.NoLocation);
			}
			else
			{
				// Otherwise this action is stored as the pending target request, and no target is
				// chosen here.
				UserDataManager.ActionManager.TargetRequest.RequestAction = this;
			}
		}

		/// <summary>
		/// アイコン表記を取得します。
		/// </summary>
		/// <returns></returns>
		public override string GetIconExpression()
		{
			// Skills and items use the base icon; any other type yields its enum name, for example
			// "[icon:action:Attack]".
			if (this.IsSkill || this.IsItem == true)
				return base.GetIconExpression();

			return $"[icon:action:{this.ActionType.ToString()}]";
		}

		/// <summary>
		/// エフェクトデータに含まれる能力条件を取得させます。
		/// </summary>
		protected override ConditionType InvalidCondition => ConditionType.Action;

		/// <summary>
		/// 実行します。
		/// </summary>
		/// <param name="isRun">アニメーションする場合は<see langword="true"/>。演出なしの場合は<see langword="false"/>。</param>
		/// <returns></returns>
		public Task Invoke(bool isRun)
		{
			ResultData result = null;

			// With animation, the result is prepared with an empty reaction list; without it, the
			// result is created with null reactions. Both are broadcast under the acting
			// character's ID.
			if (isRun)
			{
				result = ResultData.CreateWithPrepare(this, new List<ReactionData>());
			}
			else
			{
				result = ResultData.Create(this, null);
			}

			return result.Broadcast(false, false, this.CharacterId);
		}

		/// <summary>
		/// Flattens each effect together with its chained effects, so a Target-type effect nested
		/// anywhere in a chain still counts.
		/// </summary>
		private bool HasTargetEffect() => this.EffectList.Flaten(p => p.ChainedEffect).Any(p => p.ClientEffectType == EffectType.Target);

		/// <summary>
		/// The checks run in order. A target effect or an empty target always needs an active
		/// scene; a party member or a knocked-out target does not; any other target does. For
		/// example, a plain heal on an ally returns false and runs at once.
		/// </summary>
		private bool IsRequireActiveScene(string targetId)
		{
			if (HasTargetEffect())
				return true;

			if (string.IsNullOrEmpty(targetId))
				return true;

			if (UserDataManager.Character.IsSamePartyWith(targetId))
				return false;

			if (DataContainerManager.CharacterContainer.Get(targetId).IsKnockedOut())
				return false;

			return true;
		}

		private Task<bool> ConfirmActivate()
		{
			// With no board, a board that disallows activation, or a hidden board view, a caution
			// is shown and the result is false without any prompt.
			if (UserDataManager.BoardData == null || UserDataManager.BoardData.IsAllowActivate == false || UserDataManager.MainView.BoardView.IsVisible == false)
			{
				string message = "現在のボードでは、アクティブシーンにするようなアクションができません。";
				Dependency.DependencyUtility.Current.ShowNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Caution, null);
				return TaskUtility.False;
			}

			string s = "パーティー以外にアクションを行うには、アクティブシーンにする必要があります。";
			if (HasTargetEffect())
				s = "範囲エフェクトを含むアクションを行うには、アクティブシーンにする必要があります。";

			// Only OK gives true, and only if the scene was not already active when the dialog
			// closed. The message switches to the range-effect text when a target effect is
			// present.
			return Dependency.DependencyUtility.Current.ShowModalNotifyTaskAsync(s, NotifyWindowButton.OKCancel, NotifyWindowType.Info, null).ContinueWithOnDispatcher(p =>
			{
				if (p.Result != true)
					return false;

				// Checked after the dialog closes; if the scene is already active, the log notes
				// it and the action is dropped.
				if (UserDataManager.IsActiveScene)
				{
					UserDataManager.MainView.LogView.AddMessage("既にアクティブシーンです。");
					return false;
				}

				return true;
			});
		}

		/// <summary>
		/// アクションのターゲットとなるキャラクターを選択し、アクションを実行します。
		/// </summary>
		/// <param name="targetId">キャラクターID。</param>
		/// <param name="location">選択中の位置情報。</param>
		public override void SelectTarget(string targetId, Location location)
		{
			// The target and location are stored before branching, so every path uses them,
			// including the deferred confirmation path.
			this.TargetCharacterId = targetId;
			this.Location = location;

			// In an active scene the action is not invoked here; listeners of the target-selected
			// event take over after the item is deleted.
			if (UserDataManager.IsActiveScene)
			{
				DeleteUsingItem();
				OnTargetSelected(new System.EventArgs());
			}
			else if (IsRequireActiveScene(targetId) == false)
			{
				DeleteUsingItem();
				SendMessageIfUseItem();
				// The returned task is not awaited, so SelectTarget returns before the broadcast
				// ends.
				Invoke(true);
			}
			else if (this.CharacterId == UserDataManager.OperateContext.GetCharacter().Id)
			{
				//パーティー内のアクションでなければアクティブシーンを開始しなければならない
				ConfirmActivate().ContinueWithIfOnDispatcher(p =>
				{
					DeleteUsingItem();
					SendMessageIfUseItem();
					UserDataManager.ActionManager.Activate(UserDataManager.OperateContext.GetCharacter(), this);
				});
			}
		}

		/// <summary>
		/// 現在のインスタンスを表す文字列を返します。
		/// </summary>
		/// <returns>現在のインスタンスを表す文字列。</returns>
		public override string ToString()
		{
			// Gives, for example, "c1: Attack".
			return $"{this.CharacterId}: {this.ActionType.ToString()}";
		}
	}
}
