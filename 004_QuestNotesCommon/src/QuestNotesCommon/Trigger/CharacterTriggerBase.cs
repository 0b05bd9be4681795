/*
 * Base for triggers that are evaluated for one character: either the context's Actor or the
 * character named by CharacterId. IsTriggered resolves that character and returns IsCounterTrigger
 * when it can't be found, or when it needs bridging but its user is not logged in. Otherwise it
 * evaluates locally through the base class, or it sends the copy from OnBridge through
 * TriggerBridgeManager and blocks on the result. Subclasses override IsRequiredToBridge and
 * OnBridge; the defaults never bridge and would send the instance itself.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Action.Plot;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Variable;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using System.Threading.Tasks;
using QuestNotesCommon.Utility;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Trigger
{
	public abstract class CharacterTriggerBase : TriggerBase
	{
		[Header("キャラクターID")]
		[Description("トリガーに使用するキャラクターのIDを設定します。")]
		[CommandControlMember(CommandControlMemberType.BoardObject)]
		public VariableProperty<string> CharacterId
		{
			get;
			set;
		}
		public CharacterTriggerBase()
		{
			CharacterId = "";
		}
		public override bool IsTriggered(TriggerContext context)
		{
			var character = GetCharacterOrDefault(context.Invoker, context.Actor);
			if (character == null) {// キャラクターが見つからない場合
				return IsCounterTrigger;
			}
			if (IsRequiredToBridge(character)) { // 他のプレイヤーが利用した場合はブリッジし、判定結果を取得
				if (character.IsLogin) { // ログイン中のユーザーのキャラクターである場合
					// .Result blocks the calling thread until the bridge task completes.
					return Bridge(character.Id, context.Invoker).Result;
				} else {
					return IsCounterTrigger;
				}
			} else {
				return base.IsTriggered(context);
			}
		}
		/// <summary>
		/// An empty CharacterId selects defaultCharacter. Otherwise the id is resolved through the
		/// invoker and looked up, and when nothing is found an error is logged and null is
		/// returned.
		/// </summary>
		protected Character GetCharacterOrDefault(EventInvoker invoker, Character defaultCharacter)
		{
			if (string.IsNullOrEmpty(CharacterId)) {
				return defaultCharacter;
			} else {
				var value = CharacterId.GetActualValue(invoker);
				var character = DataContainerManager.CharacterContainer.Get(value);
				if (character == null) {
					MasterUtility.AddLog(string.Format("ID[{0}]のキャラクターが見つかりません。", value), CommandLogType.Error);
				}
				return character;
			}
		}
		/// <summary>
		/// Example: CharacterId 'c1' with connection 'が' gives '[c1]が'. An empty CharacterId gives
		/// '', so the phrase has no explicit subject.
		/// </summary>
		protected string GetStringPrefix(string connection)
		{
			if (string.IsNullOrEmpty(CharacterId)) {
				return "";
			} else {
				return string.Format("[{0}]{1}", CharacterId, connection);
			}
		}
		protected virtual TriggerBase OnBridge(EventInvoker invoker)
		{
			return this;
		}
		protected virtual bool IsRequiredToBridge(Character character)
		{
			return false;
		}
		protected Task<bool> Bridge(string characterId, EventInvoker invoker)
		{
			return UserDataManager.TriggerBridgeManager.Invoke(characterId, OnBridge(invoker));
		}
	}
}
