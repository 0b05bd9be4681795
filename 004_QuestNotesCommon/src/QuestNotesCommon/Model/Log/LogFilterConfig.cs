/*
 * A named log tab whose filters are combined with AND. Each new instance gets a fresh GUID as its
 * Id and the default tab name.
 */
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Log.LogFilter;
using QuestNotesCommon.Utility;
using System;
using System.Linq;
using System.Collections.ObjectModel;


namespace QuestNotesCommon.Model.Log
{
	/// <summary>
	/// ログのフィルター構成
	/// </summary>
	public class LogFilterConfig : ISerializedCloneable
	{
		public string Id { get; set; }

		public string Name { get; set; }

		public ObservableCollection<LogFilterBase> Filters { get; set; }

		/// <summary>
		/// 全てのフィルターを通過するかどうか
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public bool IsFiltered(ILogFilterContext context)
		{
			// All returns true on an empty collection, so a tab with no filters shows every log;
			// otherwise it stops at the first filter that fails.
			return this.Filters.All(p => p.IsFiltered(context));
		}

		public LogFilterConfig()
		{
			this.Name = "新規タブ";
			this.Id = Guid.NewGuid().ToString();
			this.Filters = new ObservableCollection<LogFilterBase>();
		}

		public override string ToString()
		{
			return this.Name;
		}
	}
}
