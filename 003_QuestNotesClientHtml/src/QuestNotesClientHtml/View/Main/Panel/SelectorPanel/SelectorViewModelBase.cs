/*
 * Base view model for selectors: it holds the observable Items list and the button settings that
 * SelectorViewBase reads. Subclasses implement Load and may call BindCollection to mirror a source
 * collection. Items added to the source then pass the optional filter and go into Items through
 * the virtual Add, and items removed from the source are dropped from Items. Dispose detaches the
 * handler from the source.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel
{
	public abstract class SelectorViewModelBase<T> : PhoneGapSharpCore.StructuralObjectBase, IDisposable
	{
		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		protected SelectorViewModelBase()
		{
			Items = new ObservableCollection<T>();
			// Defaults: the select button is shown and the option button hidden.
			IsSelectButtonVisible = true;
			IsOptionButtonVisible = false;
		}

		/// <summary>
		/// コレクションをバインドします。
		/// </summary>
		protected void BindCollection(ObservableCollection<T> observableCollection, Predicate<T> filter = null)
		{
			this._filter = filter;
			_source = observableCollection;
			// Removing before adding keeps a repeated bind of the same collection from attaching
			// the handler twice.
			_source.CollectionChanged -= observableCollection_CollectionChanged;
			_source.CollectionChanged += observableCollection_CollectionChanged;
		}

		private ObservableCollection<T> _source;

		private void observableCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Only Add and Remove are mirrored; Reset, Replace and Move leave Items unchanged.
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				foreach (T item in e.NewItems)
				{
					if (_filter == null || _filter(item))
					{
						// Goes through the virtual Add so subclasses can change how an item is
						// inserted.
						Add(item);
					}
				}
			}
			else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				foreach (T item in e.OldItems)
				{
					// Removal ignores the filter; items that never entered Items are skipped.
					if (Items.Contains(item))
						Items.Remove(item);
				}
			}
		}

		private ObservableCollection<T> ItemsField;

		[DataMember]
		public string Id
		{
			get;
			set;
		}

		public string BindType
		{
			get;
			set;
		}

		private Predicate<T> _filter;

		public string OptionPropertyName
		{
			get;
			set;
		}

		public string OptionText
		{
			get;
			set;
		}

		[DataMember]
		public ObservableCollection<T> Items
		{
			get
			{
				return ItemsField;
			}
			set
			{
				// Compared by reference, so assigning the same collection raises no change
				// notification.
				if (ItemsField != value)
				{
					ItemsField = value;
					RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("Items"));
				}
			}
		}

		public abstract Task Load();

		protected virtual void Add(T item)
		{
			Items.Add(item);
		}


		public virtual bool IsSelectButtonVisible
		{
			get;
			set;
		}

		public virtual string SelectButtonText
		{
			get;
			set;
		}

		public virtual bool IsOptionButtonVisible
		{
			get;
			set;
		}

		public virtual string OptionButtonText
		{
			get;
			set;
		}

		public virtual string CancelButtonText
		{
			get;
			set;
		}


		public virtual string SelectButtonIcon
		{
			get;
			set;
		}

		public void Dispose()
		{
			// Null when BindCollection was never called.
			if (_source != null)
			{
				_source.CollectionChanged -= observableCollection_CollectionChanged;
			}
		}
	}
}
