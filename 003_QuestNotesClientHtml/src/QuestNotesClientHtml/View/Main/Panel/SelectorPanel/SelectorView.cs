/*
 * Generic selector panel shared by the item, skill and detail-data selectors. It wires the get,
 * detail, option and cancel buttons to the SelectorViewBase hooks and hides the loading indicator
 * once ItemLoaded fires. T must be a class implementing IDetailData so the list's selection can be
 * cast with as. On Unloaded, a DataContext that implements IDisposable is disposed.
 */
using QuestNotesClientHtml.View.Common;
using QuestNotesCommon;
using QuestNotesCommon.Interface;
using PhoneGapSharpCore.Document;
using System;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel
{
	public abstract class SelectorView<T> : SelectorViewBase<T>,ITemporaryPanel where T : class,IDetailData
	{
		private HtmlElement buttonOption = null;
		private HtmlElement buttonCancel = null;
		private LoadingView loadingView = null;
		private DetailListView listView = null;
		private PhoneGapSharpCore.Document.Elements.Button buttonDetail = null;
		private HtmlElement buttonGet = null;

		public SelectorView()
		{
			this.InitializeComponent();

			buttonCancel.Clicked += buttonCancel_Clicked;

			buttonDetail.Clicked += buttonDetail_Clicked;

			buttonGet.Clicked += buttonGet_Clicked;

			buttonOption.Clicked += buttonOption_Clicked;

			this.Loading += ItemSelectorView_Loading;

			this.Unloaded += SelectorView_Unloaded;

			this.ItemLoaded += ItemSelectorView_ItemLoaded;
		}

		private void SelectorView_Unloaded(object sender, System.EventArgs e)
		{
			// Only a DataContext that implements IDisposable is disposed; any other DataContext is
			// left as it is.
			var disposeTarget = this.DataContext as IDisposable;
			if (disposeTarget != null)
			{
				disposeTarget.Dispose();
			}
		}

		private void buttonOption_Clicked(object sender, HtmlElementEventArgs e)
		{
			this.OnOptionSelected();
		}

		private void ItemSelectorView_Loading(object sender, EventArgs e)
		{
			// The option button is only hidden here; nothing in this class shows it again.
			if (!this.ViewModel.IsOptionButtonVisible)
			{
				buttonOption.Visibility = Visibility.Hidden;
			}
		}

		private void ItemSelectorView_ItemLoaded(object sender,EventArgs e)
		{
			// The loading indicator stays visible until the base raises ItemLoaded.
			loadingView.Visibility = Visibility.Hidden;
		}

		private void buttonGet_Clicked(object sender, HtmlElementEventArgs e)
		{
			// The as cast gives null both when nothing is selected and when the selection is not a
			// T. In either case a prompt is logged instead of raising a selection.
			var item = listView.SelectedItem as T;

			if (item != null)
			{
				this.OnItemSelected(item);
			}
			else
			{
				QuestNotesCommon.Manager.UserDataManager.MainView.LogView.AddMessage("対象を選択してください。", null);
			}
		}

		private void buttonDetail_Clicked(object sender, HtmlElementEventArgs e)
		{
			// There is no null check on this path, so ShowDetailData receives null when no T is
			// selected.
			var item = listView.SelectedItem as T;
			this.ShowDetailData(item);
		}


		private void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
		{
			// The panel is closed before OnCanceled runs.
			this.FindParent<PanelContainer>().Close(this);
			this.OnCanceled();
		}

		/// <summary>
		/// Required メソッド スタイル エディタを使用して変更しないでください。
		/// コード エディタを使用してこのメソッドの内容を変更してください。
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonOption = FindElement("buttonOption");
			this.buttonCancel = FindElement("buttonCancel");
			this.loadingView = FindControl<LoadingView>("loadingView");
			this.listView = FindControl<DetailListView>("listView");
			this.buttonDetail = FindElement<PhoneGapSharpCore.Document.Elements.Button>("buttonDetail");
			this.buttonGet = FindElement("buttonGet");
		}
	}
}
