/*
 * Subclasses supply the raw match in IsFilteredActual, and the base class applies the
 * IsCounterFilter inversion and supplies the connecting phrase for their ToString. A subclass must
 * be listed in XmlInclude so that lists of the base type can serialize it.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Message;
using QuestNotesCommon.Utility;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Log.LogFilter
{
	/// <summary>
	/// ログのフィルター基底クラス
	/// </summary>
	[XmlInclude(typeof(ContentLogFilter))]
	[XmlInclude(typeof(FromLogFilter))]
	[XmlInclude(typeof(DataLogFilter))]
	[XmlInclude(typeof(TypeLogFilter))]
	[XmlInclude(typeof(CharacterTypeLogFilter))]
	public abstract class LogFilterBase : ISerializedCloneable
	{
		public bool IsCounterFilter { get; set; }

		/// <summary>
		/// チャットログがフィルター条件に条件に一致するかどうか
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public bool IsFiltered(ILogFilterContext context)
		{
			// Acts as an exclusive or: a raw true with IsCounterFilter true gives false, and a raw
			// false gives true.
			return this.IsFilteredActual(context) != this.IsCounterFilter;
		}

		protected abstract bool IsFilteredActual(ILogFilterContext context);

		/// <summary>
		/// Subclass ToString texts end with this phrase, so the label reads as "contains" or as
		/// "does not contain" to match the inversion.
		/// </summary>
		protected string GetConnectString()
		{
			if(IsCounterFilter)
			{
				return "を含まない";
			}
			else
			{
				return "を含む";
			}
		}

		[XmlIgnore]
		public string Name
		{
			get
			{
				return HeaderAttribute.GetText(this);
			}
		}


	}
}
