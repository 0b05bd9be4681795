/*
 * Panel that lists characters and lets the user pick one, view its details or close the panel. It
 * passes the list's selected item to the SelectorViewBase hooks OnItemSelected and ShowDetailData.
 * While loading, it hides the action button when the view model reports that the select button
 * should not be visible.
 */
using QuestNotesClientHtml.View.Common;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore;
using System;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel
{
	public class CharacterSelectorView : SelectorViewBase<QuestNotesCommon.Model.Entity.Character>,ITemporaryPanel
	{
		private HtmlElement container = null;
		private HtmlElement divHeader = null;
		private HtmlElement buttonCancel = null;
		private CharacterListView listView = null;
		private PhoneGapSharpCore.Document.Elements.Button buttonDetail = null;
		private HtmlElement buttonAction = null;


		/// <summary>
		/// Exposes the header element's visibility to whoever hosts this panel.
		/// </summary>
		public PhoneGapSharpCore.Document.Visibility HeaderVisiblity
		{
			get { return this.divHeader.Visibility; }
			set { this.divHeader.Visibility = value; }			
		}

	

		public CharacterSelectorView()
		{
			this.InitializeComponent();

			buttonDetail.Clicked += buttonDetail_Clicked;

			this.Loading += CharacterSelectorView_Loading;

			buttonAction.Clicked += buttonAction_Clicked;

			buttonCancel.Clicked += buttonCancel_Clicked;

			// The list height follows the screen height; for example, a 900-pixel screen gives the
			// list 700.
			this.listView.Height = Screen.Height - 200;
		}

		private void buttonCancel_Clicked(object sender,HtmlElementEventArgs e)
		{
			// Closes through the nearest PanelContainer ancestor; unlike SelectorView, it raises
			// no cancel hook.
			this.FindParent<PanelContainer>().Close(this);
		}

		private void buttonAction_Clicked(object sender, HtmlElementEventArgs e)
		{
			// Whatever the list currently holds as its selection is passed straight to
			// OnItemSelected.
			var item = listView.SelectedItem;

			this.OnItemSelected(item);
		}


		private void CharacterSelectorView_Loading(object sender, EventArgs e)
		{
			// Runs on Loading, when the view model decides the button's visibility; the button is
			// only ever hidden here, never shown again.
			if (!this.ViewModel.IsSelectButtonVisible)
			{
				buttonAction.Visibility = Visibility.Hidden;
			}
		}

		private void buttonDetail_Clicked(object sender, HtmlElementEventArgs e)
		{
			var item = listView.SelectedItem;

			this.ShowDetailData(item);
		}

		/// <summary>
		/// Required メソッド スタイル エディタを使用して変更しないでください。
		/// コード エディタを使用してこのメソッドの内容を変更してください。
		/// </summary>
		private void InitializeComponent()
		{
			this.container = FindElement("container");
			this.divHeader = FindElement("divHeader");
			this.buttonCancel = FindElement("buttonCancel");
			this.listView = FindControl<CharacterListView>("listView");
			this.buttonDetail = FindElement<PhoneGapSharpCore.Document.Elements.Button>("buttonDetail");
			this.buttonAction = FindElement("buttonAction");
		}
	}
}
