/*
 * Adds an extension method that tells whether an EffectType is one of four kinds: Target, Trigger,
 * Support or Status.
 */
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using Newtonsoft.Json;

namespace QuestNotesCommon.Model.Effect
{
	/// <summary>
	/// EffectTypeの拡張
	/// </summary>
	public static class EffectTypeExtend
	{
		/// <summary>
		/// 対象別、トリガー別、サポート別、状態変化のいずれかならTrue
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static bool IsProcessEffect(this EffectType type)
		{
			// Every other EffectType value falls through and returns false.
			if(type==EffectType.Target || type==EffectType.Trigger || type==EffectType.Support || type==EffectType.Status)
			{
				return true;
			}
			return false;
		}
	}
}
