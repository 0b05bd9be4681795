/*
 * Holds one resistance entry made of a damage kind, an element and a resistance kind, turns it
 * into display text, and checks whether two entries share a set damage kind or element.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Entity;
using PhoneGapSharpCore;
using Bridge;

namespace QuestNotesCommon.Model.Effect
{
	/// <summary>
	/// 耐性データ
	/// </summary>
	[Reflectable(Inherits=true)]
	public class TolerantData
	{
		/// <summary>
		/// ダメージ種別
		/// </summary>
		public DamageType DamageType { get; set; }
		/// <summary>
		/// 相性種別
		/// </summary>
		public ElementType ElementType { get; set; }
		/// <summary>
		/// 耐性種別
		/// </summary>
		public TolerantType TolerantType { get; set; }

		/// <inheritdoc />
		public override string ToString()
		{
			string name="";
			// The element takes precedence over the damage kind; when neither is set, only the
			// resistance text is returned.
			if(ElementType!=ElementType.なし)
			{
				name=$"{ElementType.GetText()}";
			}
			else if(DamageType!=DamageType.なし)
			{
				name=$"{DamageType.GetText()}";
			}
			return name+TolerantType.GetText();
		}

		/// <summary>
		/// 同じ系統かチェック
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public bool IsSameType(TolerantData data)
		{
			// なし never counts as a match, so two entries that both lack a damage kind and an
			// element are not the same type; TolerantType is not compared.
			if(DamageType!=DamageType.なし && DamageType==data.DamageType)
			{
				return true;
			}
			if(ElementType!=ElementType.なし && ElementType==data.ElementType)
			{
				return true;
			}
			return false;
		}
	}
}
