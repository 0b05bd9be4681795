/*
 * Wraps a value with a bindable checked flag and raises a property-change notification only when
 * IsChecked actually changes.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Extend;

namespace QuestNotesClientHtml.Model
{
	public class Checkable<T>: StructuralObjectBase
	{
		#region Properties
		[Bindable]
		public T Value { get; set; }

		bool _isCheckedField;

		[Bindable]
		public bool IsChecked
		{
			get { return _isCheckedField; }
			set
			{
				// Skipping unchanged values keeps listeners from seeing redundant notifications.
				if (_isCheckedField != value)
				{
					_isCheckedField = value;
					this.RaisePropertyChanged(Capitalize.With("IsChecked"));
				}
			}
		}
		#endregion

		#region Constructor
		public Checkable(T value)
		{
			this.Value = value;
		}
		#endregion
	}
}
