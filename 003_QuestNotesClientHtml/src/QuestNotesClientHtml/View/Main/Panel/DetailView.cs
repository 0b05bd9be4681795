/*
 * Shows one detail panel for an IDetailData item and keeps at most one open instance in a static
 * field. Show either gives new data to the open instance and reloads it, or creates a panel,
 * clears the static field when it unloads, and opens it in the shared PanelContainer. For a
 * Character, loading first looks in the character container, and fetches the full character
 * asynchronously if the entry is missing or IsMini. Refresh rebuilds the card view, and adds a
 * condition view for characters.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Common;
using QuestNotesClientHtml.View.Main.CharacterTag;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using System;

namespace QuestNotesClientHtml.View.Main.Panel
{
	public class DetailView : HtmlControlBase, ITemporaryPanel
	{
		/// <summary>
		/// The single open panel, shared by Show and Close; reset to null on Unloaded so the next
		/// Show builds a fresh panel.
		/// </summary>
		private static DetailView _detailView;

		private HtmlElement buttonCancel;
		private LoadingView loading;
		private HtmlElement divCardContainer;
		private HtmlElement divConditionContainer;

		public IDetailData DetailData
		{
			get;
			set;
		}

		public DetailView()
		{
			InitializeComponent();

			buttonCancel.Clicked += buttonCancel_Clicked;
			// Rendering waits for Loaded, so DetailData must be set before the panel is opened.
			Loaded += DetailView_Loaded;
		}

		private void DetailView_Loaded(object sender, EventArgs e)
		{
			LoadData();
		}

		private void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
		{
			FindParent<PanelContainer>().Close(this);
		}

		private void LoadData()
		{
			// キャラクターは、最新データを取ってきてみる
			var character = this.DetailData as Character;
			if (character != null)
			{
				SetCharacter(character);
			}
			else
			{
				Refresh();
			}
		}

		private void SetCharacter(Character character)
		{
			// キャラクターデータを、最新データにしてみる
			var actualCharacter = DataContainerManager.CharacterContainer.Get(character.Id);
			// A missing or IsMini cache entry triggers a server fetch that excludes character
			// items; the loading indicator stays visible until the callback runs Refresh.
			if (actualCharacter == null || actualCharacter.IsMini)
			{
				loading.Visibility = Visibility.Visible;

				UserDataManager.AsyncContext.RequestAsync(() =>
				{
					UserDataManager.QuestNotesClient.GetCharacterWithFlagAsync(character.Id, GetCharacterDataFlag.ExcludeCharacterItem, new Action<Character>(c =>
					{
						// The fetched character replaces the data passed to Show.
						DetailData = c;
						Refresh();
					}));
				}, false);
			}
			else
			{
				DetailData = actualCharacter;
				Refresh();
			}
		}

		public void Refresh()
		{
			loading.Visibility = Visibility.Collapsed;

			// Clearing first keeps repeated Refresh calls from stacking card views.
			Clear();
			var view = new DetailCardView();
			view.DetailData = DetailData;
			Add(view, divCardContainer);

			if (this.DetailData is Character)
			{
				var conditionDetailView = new ConditionDetailView();
				Add(conditionDetailView, divConditionContainer);
			}
		}

		public static void Show(IDetailData data)
		{
			if (data == null)
			{
				UserDataManager.MainView.LogView.AddMessage("データが見つかりません。", null);
				return;
			}

			// Reuse path: an open panel just switches data and reloads, so a second panel is never
			// opened.
			if (_detailView != null)
			{
				_detailView.DetailData = data;
				_detailView.LoadData();
				return;
			}

			_detailView = new DetailView();
			_detailView.DetailData = data;

			_detailView.Unloaded += (s, e) =>
			{
				_detailView = null;
			};

			PanelContainer.Instance.Open(_detailView);
		}

		public static void Close()
		{
			if (_detailView == null)
			{
				return;
			}

			PanelContainer.Instance.Close(_detailView);
		}

		private void InitializeComponent()
		{
			buttonCancel = FindElement("buttonCancel");
			loading = FindControl<LoadingView>("loading");
			divCardContainer = FindElement("divCardContainer");
			divConditionContainer = FindElement("divConditionContainer");
		}
	}
}
