/*
 * Names which participant an effect refers to: the action's actor or target, the effect's target,
 * the actor or target of a targeted action, or whoever attached a state. Each member carries a
 * Label and Description but, unlike the sibling variable-type enums, no Variable value type.
 */
namespace QuestNotesCommon.Variable
{
	using QuestNotesCommon.Attribute;

	/// <summary>
	/// 取得するエフェクト情報の種類です。
	/// </summary>
	public enum EffectVariableType
	{
		/// <summary>
		/// アクションの行動者を指定します。
		/// </summary>
		[QuestNotesCommon.Attribute.Description("自分を指定します。")]
		[QuestNotesCommon.Attribute.Label("自分")]
		ActionOwner,
		
		/// <summary>
		/// アクションの対象者を指定します。
		/// </summary>
		[QuestNotesCommon.Attribute.Description("対象者を指定します。")]
		[QuestNotesCommon.Attribute.Label("対象者")]
		ActionTarget,
		
		/// <summary>
		/// エフェクトの対象者を指定します。
		/// </summary>
		[QuestNotesCommon.Attribute.Description("エフェクトの対象者を指定します。")]
		[QuestNotesCommon.Attribute.Label("エフェクト対象者")]
		EffectTarget,
		
		/// <summary>
		/// 対象アクションの行動者を指定します。
		/// </summary>
		[QuestNotesCommon.Attribute.Description("対象アクションの行動者を指定します。")]
		[QuestNotesCommon.Attribute.Label("対象アクションの行動者")]
		TargetActionOwner,
		
		/// <summary>
		/// 対象アクションの対象者を指定します。
		/// </summary>
		[QuestNotesCommon.Attribute.Description("対象アクションの対象者を指定します。")]
		[QuestNotesCommon.Attribute.Label("対象アクションの対象者")]
		TargetActionTarget,

		/// <summary>
		/// 状態の付与者を指定します。
		/// </summary>
		[QuestNotesCommon.Attribute.Description("状態の付与者を指定します。")]
		[QuestNotesCommon.Attribute.Label("付与者")]
		AttachedBy,

		/// <summary>
		/// Self shares value 0 with ActionOwner, so the two compare equal and any switch on the
		/// value treats them alike; it has no Label or Description of its own.
		/// </summary>
		Self = ActionOwner,
	}
}
