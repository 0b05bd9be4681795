/*
 * Base for full-height selector panels bound to a SelectorViewModelBase<T> through DataContext.
 * While loading, it fills template injection values for the cancel text, select icon and optional
 * button texts from the view model, with defaults when they are empty. Once loaded, it calls the
 * view model's Load and raises ItemLoaded when the returned task ends, or at once if there is no
 * task. Subclasses raise ItemSelected, OptionSelected and Canceled through the protected On
 * methods, and ShowDetailData opens DetailView for a chosen item.
 */
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.ViewModel;
using System;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel
{
	public abstract class SelectorViewBase : HtmlControlBase
	{
		public override bool IsStretch
		{
			get { return true; }
		}
	}

	public abstract class SelectorViewBase<T> : SelectorViewBase
		where T : IDetailData
	{
		public SelectorViewModelBase<T> ViewModel
		{
			get
			{
				// Null when DataContext is not a SelectorViewModelBase<T>; set ViewModel before
				// the view loads, since both load handlers read it.
				return this.DataContext as SelectorViewModelBase<T>;
			}
			set
			{
				this.DataContext = value;
			}
		}

		public SelectorViewBase()
		{
			Loading += SelectorViewBase_Loading;
			Loaded += SelectorView_Loaded;
		}

		private void SelectorViewBase_Loading(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(ViewModel.CancelButtonText))
			{
				// Cancel text and icon use indexer assignment, so values already under these keys
				// are overwritten.
				InjectionDictionary["canceltext"] = "キャンセル";
			}
			else
			{
				InjectionDictionary["canceltext"] = ViewModel.CancelButtonText;
			}

			if (string.IsNullOrEmpty(ViewModel.SelectButtonIcon))
			{
				InjectionDictionary["selecticon"] = "check";
			}
			else
			{
				InjectionDictionary["selecticon"] = ViewModel.SelectButtonIcon;
			}

			// The text keys are added only when the matching button is visible.
			if (ViewModel.IsSelectButtonVisible)
			{
				InjectionDictionary.Add("text", ViewModel.SelectButtonText);
			}


			if (ViewModel.IsOptionButtonVisible)
			{
				InjectionDictionary.Add("optiontext", ViewModel.OptionButtonText);
			}
		}

		public event EventHandler<EventArgs<T>> ItemSelected;

		protected virtual void OnItemSelected(T value)
		{
			if (ItemSelected != null)
			{
				ItemSelected(this, new EventArgs<T>(value));
			}
		}

		public event EventHandler<System.EventArgs> OptionSelected;

		protected virtual void OnOptionSelected()
		{
			if (OptionSelected != null)
			{
				OptionSelected(this, new System.EventArgs());
			}
		}


		public event EventHandler<System.EventArgs> ItemLoaded;

		protected virtual void OnItemLoaded()
		{
			if (ItemLoaded != null)
			{
				ItemLoaded(this, new System.EventArgs());
			}
		}


		public event EventHandler<System.EventArgs> Canceled;

		protected virtual void OnCanceled()
		{
			if (Canceled != null)
			{
				Canceled(this, new System.EventArgs());
			}
		}

		private void SelectorView_Loaded(object sender, EventArgs e)
		{
			var task = ViewModel.Load();
			if (task == null)
			{
				OnItemLoaded();
			}
			else
			{
				// The continuation has no options, so ItemLoaded fires whether the task completes,
				// faults or is canceled.
				task.ContinueWith(p => OnItemLoaded());
			}
		}

		protected void ShowDetailData(T selectedItem)
		{
			// An unselected item is reported in the log view instead of opening an empty detail
			// panel.
			if (selectedItem != null)
			{
				DetailView.Show(selectedItem);
			}
			else
			{
				UserDataManager.MainView.LogView.AddMessage("対象を選択してください。", null);
			}
		}
	}

}
