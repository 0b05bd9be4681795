/*
 * Extension methods turn a sequence of values into Checkable wrappers, either independent ones or
 * a radio group in which checking one item unchecks every other item in the same list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PhoneGapSharpCore;
using QuestNotesCommon.Extend;

namespace QuestNotesClientHtml.Model
{
	public static class CheckableExtend
	{
		/// <summary>
		/// The projection is lazy, so each enumeration creates fresh wrappers and check state set
		/// on one pass is not seen on the next.
		/// </summary>
		public static IEnumerable<Checkable<T>> ToCheckables<T>(this IEnumerable<T> values)
		{
			return values.Select(p => new Checkable<T>(p));
		}

		public static IEnumerable<Checkable<T>> ToRadioCheckables<T>(this IEnumerable<T> values)
		{
			//すべてのイベントで無効化する
			var checkables = values.Select(p => new Checkable<T>(p))
			                       .ToList();
			// The list is built before the handlers are wired, so each handler sweeps the same
			// instances that are returned.
			foreach (var currentCheckable in checkables)
			{
				currentCheckable.PropertyChanged +=
					delegate(object s, PropertyChangedEventArgs e)
					{
						// Only a change to checked starts the sweep; unchecking the others raises
						// their events with IsChecked false, so nothing cascades.
						if (currentCheckable.IsChecked
						    && e.IsPropertyOf(Capitalize.With("IsChecked")))
						{
							foreach (var checkable in checkables)
							{
								if (checkable != s)
								{
									checkable.IsChecked = false;
								}
							}
						}
					};
			}
			return checkables;
		}
	}
}
