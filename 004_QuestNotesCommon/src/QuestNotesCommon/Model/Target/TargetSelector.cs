/*
 * Holds a list of targets plus two flags: whether large objects are included, and whether
 * characters who damaged them are included.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Target;
using QuestNotesCommon.Variable;
using System.Collections.Generic;



namespace QuestNotesCommon.Model.Target
{
	/// <summary>
	/// ターゲットを指し示すデータ
	/// </summary>
	public class TargetSelector : ITargetSelector
	{
		/// <summary>
		/// ターゲットリスト
		/// </summary>
		public List<TargetBase> Targets { get; set; }

		/// <summary>
		/// 大物を含むかどうか
		/// </summary>
		public bool IsIncludedObject
		{
			get;
			set;
		}

		/// <summary>
		/// 大物にダメージを与えたキャラクターを含むかどうか
		/// </summary>
		public bool IsIncludedObjectKnockouted
		{
			get;
			set;
		}

		public TargetSelector()
		{
			// The list starts empty, never null, so callers can add targets at once.
			Targets = new List<TargetBase>();
		}
	}
}
