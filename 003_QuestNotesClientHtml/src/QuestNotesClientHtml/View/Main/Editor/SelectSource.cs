/*
 * Builds selectable lists for editor fields. The base class stores the selection as one display
 * string, SelectedValue, and derives SelectedIndex and SelectedItem from it. SelectSource<T> maps
 * items to strings with ToString and back by list position, while the two enum variants map values
 * to LabelAttribute text and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneGapSharpCore.Json;
using System.Collections.ObjectModel;
using PhoneGapSharpCore;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Attribute;

namespace QuestNotesClientHtml.View.Main.Editor
{
	public class SelectSource<T> : SelectSourceBase<T>
	{
		private List<T> _source;

		public override T SelectedItem
		{
			get
			{
				// An index of -1, when the stored string is not in the list, yields default(T).
				return SelectedIndex < 0 ? default(T) : _source[SelectedIndex];
			}
			set
			{
				// Items are matched by list position and stored as text. Two items with the same
				// ToString text at positions 0 and 2 both read back as the item at position 0.
				SelectedIndex = _source.IndexOf(value);
			}
		}

		public SelectSource(IEnumerable<T> source)
		{
			_source = source.ToList();
			ItemsSrouce = new ObservableCollection<string>(_source.Select(p => p.ToString()));
		}
	}

	public class EnumSelectSource : SelectSourceBase<string>
	{
		public override string SelectedItem
		{
			get
			{
				return SelectedValue;
			}
			set
			{
				SelectedValue = value;
			}
		}

		public EnumSelectSource(Type type)
		{
			var itemsSource = Enum.GetValues(type)
									.OfType<Enum>()
									.Select(p=>LabelAttribute.GetText(p));

			ItemsSrouce = new ObservableCollection<string>(itemsSource);
		}
	}

	public class EnumSelectSource<T> : SelectSourceBase<T>
	{
		public override T SelectedItem
		{
			get
			{
				// EnumUtility.ToEnum turns the stored label text back into a value of T.
				return EnumUtility.ToEnum<T>(SelectedValue);
			}
			set
			{
				SelectedValue = LabelAttribute.GetText(value);
			}
		}

		public EnumSelectSource()
		{
			var itemsSource = Enum.GetValues(typeof(T))
									.OfType<Enum>()
									.Select(p => LabelAttribute.GetText(p));

			ItemsSrouce = new ObservableCollection<string>(itemsSource);
		}
	}

	public abstract class SelectSourceBase<T>  : StructuralObjectBase
	{
		private string selectedValue;

		[Bindable]
		public abstract T SelectedItem { get; set; }

		[Bindable]
		public ObservableCollection<string> ItemsSrouce { get; set; }

		[Bindable]
		public string SelectedValue {
			get
			{
				return selectedValue;
			}
			set
			{
				// Index and item are both computed from this one string, so changes are raised for
				// all three properties, and SelectChanged follows. There is no equality check, so
				// setting the same value raises them again.
				this.selectedValue = value;
				RaisePropertyChanged(Capitalize.With("SelectedIndex"));
				RaisePropertyChanged(Capitalize.With("SelectedValue"));
				RaisePropertyChanged(Capitalize.With("SelectedItem"));
				OnSelectChanged();
			}
		}

		public int SelectedIndex
		{
			get
			{
				// Returns -1 when the stored string is not among the items.
				return ItemsSrouce.IndexOf(SelectedValue);
			}
			set
			{
				SelectedValue = ItemsSrouce[value];
			}
		}

		public event EventHandler<System.EventArgs> SelectChanged;
		protected virtual void OnSelectChanged()
		{
			if (SelectChanged != null)
			{
				SelectChanged(this, new System.EventArgs());
			}
		}

		public SelectSourceBase()
		{
			// Starts as an empty list until a subclass constructor replaces it.
			ItemsSrouce = new ObservableCollection<string>();
		}
	}
}
