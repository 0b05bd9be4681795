/*
 * Lets the user pick one of their own items or skills in a selector panel, edit custom text and an
 * uploaded image for it, and then preview or send the result through a CustomizeViewModel. Picking
 * a target in ShowSelector sets _selectedData and calls UpdateEditColumn, which decides which
 * effect-text fields are visible. Upload, Preview and OK all need a selected target first. Preview
 * and OK call DataReflect to copy the form into the view model before Preview or Send. _selector
 * tracks the open selector panel so that unloading this window also closes it.
 */
using System;
using QuestNotesCommon;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Skill;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Utility;
using QuestNotesCommon.ViewModel;
using QuestNotesCommon.View;
using System.Linq;
using QuestNotesCommon.Dependency;

namespace QuestNotesClientHtml.View.Main.Window.Customize
{
	/// <summary>
	/// Customize window view.
	/// </summary>
	public class CustomizeWindowView : WindowViewBase
	{
		/// <summary>
		/// Set only after a successful upload, so it stays null until then and DataReflect passes
		/// null in that case.
		/// </summary>
		private string _imageUrl;

		/// <summary>
		/// The selector panel opened from this window; selector_Unloaded clears it when that same
		/// panel unloads.
		/// </summary>
		private HtmlControlBase _selector;

		/// <summary>
		/// Null until a target is chosen in a selector; upload, preview and OK check it before use.
		/// </summary>
		private IDetailData _selectedData;

		private CustomizeViewModel _viewModel;

		private HtmlElement container;

		private HtmlElement divTargetName;

		private HtmlElement buttonSelectSkill;

		private HtmlElement buttonSelectItem;

		private TextBox inputName;

		private HtmlElement divImageName;

		private Image imageUpload;

		private HtmlElement divButtonUpload;

		private HtmlElement buttonUpload;

		private TextBox inputIllustrator;

		private TextBox textAreaDescription;

		private HtmlElement divEffectText;

		private TextBox inputEffectText;

		private HtmlElement divSpecialEffectText;

		private TextBox inputSpecialEffectText;

		private HtmlElement divButtonOK;

		private HtmlElement buttonOK;

		private HtmlElement buttonPreview;

		private HtmlElement buttonCancel;

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="QuestNotesClientHtml.View.Main.Window.Customize.CustomizeWindowView"/> class.
		/// </summary>
		public CustomizeWindowView()
		{
			// Must run before the handlers below are attached, because it fills the element fields
			// they use.
			InitializeComponent();
			_viewModel = new CustomizeViewModel();
			buttonOK.Clicked += ButtonOK_Clicked;
			buttonCancel.Clicked += ButtonCancel_Clicked;
			buttonPreview.Clicked += ButtonPreview_Clicked;
			buttonUpload.Clicked += ButtonUpload_Clicked;
			buttonSelectItem.Clicked += ButtonSelectItem_Clicked;
			buttonSelectSkill.Clicked += ButtonSelectSkill_Clicked;
			Unloaded += CustomizeWindowView_Unloaded;
			Loaded += CustomizeWindowView_Loaded;

			// Both effect fields start hidden; UpdateEditColumn shows them once a target's type is
			// known.
			divSpecialEffectText.Visibility = PhoneGapSharpCore.Document.Visibility.Invisible;
			divEffectText.Visibility = PhoneGapSharpCore.Document.Visibility.Invisible;
		}

		/// <summary>
		/// Handles the window view loaded event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void CustomizeWindowView_Loaded (object sender, System.EventArgs e)
		{
			Title = "Customize";
			TutorialUtility.ShowTutorial (TutorialType.Customize);
		}

		/// <summary>
		/// Uploads the image.
		/// </summary>
		private void UploadImage()
		{
			// Without a target there is no Id or Name to upload against, so the user gets a log
			// message instead.
			if (_selectedData == null)
			{
				UserDataManager.MainView.LogView.AddMessage("対象を指定してください。");
				return;
			}

			// A null task result means no file was picked, and the continuation then returns
			// without uploading.
			DependencyUtility.Current.SelectFile(ResourceType.Image).ContinueWithOnDispatcher(p=>
				{
					if (p == null || p.Result == null)
						return;
					FileServiceClient client = new FileServiceClient();
					// Uploads under the target's Id, with the target's name plus "_custom" as the
					// resource name; on failure a notice is shown and the previous _imageUrl is
					// kept.
					client.UploadResource(_selectedData.Id, ResourceType.Image, _selectedData.Name + "_custom", "", p.Result)
						.ContinueWith(p2=>
							{
								if (p2.Exception !=null)
								{
									string text = "アップロードに失敗しました。";
									DependencyUtility.Current.ShowModalNotifyTaskAsync (text, NotifyWindowButton.OK, NotifyWindowType.Success);
									return;
								}
								// On success the displayed URL comes from the client's
								// CustomizeImage path for the target Id, not from the upload
								// result.
								_imageUrl = client.GetPath(UploadType.CustomizeImage, _selectedData.Id);
								imageUpload.Source = _imageUrl;
							});
				});
		}

		/// <summary>
		/// Updates the edit column.
		/// </summary>
		private void UpdateEditColumn()
		{
			// For an item, the effect text field is shown only if EffectListUseTotal has entries,
			// and the special effect field is always hidden.
			if (_selectedData is CharacterItem)
			{
				_viewModel.IsSkill = false;
				if ((_selectedData as CharacterItem).EffectListUseTotal.Any())
					divEffectText.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
				else
					divEffectText.Visibility = PhoneGapSharpCore.Document.Visibility.Invisible;
				divSpecialEffectText.Visibility = PhoneGapSharpCore.Document.Visibility.Invisible;
			}
			else
			{
				// Any target that is not a CharacterItem is cast to CharacterSkill here.
				_viewModel.IsSkill = true;
				// A skill whose timing is anything other than OnUse shows the effect text field;
				// an OnUse skill hides both effect fields.
				if ((_selectedData as CharacterSkill).Skill.SkillTimingType != SkillTimingType.OnUse)
					divEffectText.Visibility = PhoneGapSharpCore.Document.Visibility.Visible;
				else
				{
					divEffectText.Visibility = PhoneGapSharpCore.Document.Visibility.Invisible;
					divSpecialEffectText.Visibility = PhoneGapSharpCore.Document.Visibility.Invisible;
				}
			}
			// Runs after the visibility changes, since showing or hiding fields changes the
			// window's content.
			this.Window.AdjustTop();
		}

		/// <summary>
		/// Handles the customize window view unloaded event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void CustomizeWindowView_Unloaded(object sender, System.EventArgs e)
		{
			// Closes a selector that is still open so it does not outlive this window.
			if (this._selector != null)
				PanelContainer.Instance.Close(_selector);
		}

		/// <summary>
		/// Handles the button select item clicked event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void ButtonSelectItem_Clicked(object sender, HtmlElementEventArgs e)
		{
			ItemSelectorView selector = new ItemSelectorView();
			selector.ViewModel = new OwnItemSelectorViewModel();
			ShowSelector(selector);
		}

		/// <summary>
		/// Buttons the select skill_ clicked.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void ButtonSelectSkill_Clicked(object sender, HtmlElementEventArgs e)
		{
			SkillSelectorView selector = new SkillSelectorView();
			selector.ViewModel = new OwnSkillSelectorViewModel();
			ShowSelector(selector);
		}
			

		/// <summary>
		/// Shows the selector.
		/// </summary>
		/// <param name="selector">Selector.</param>
		private void ShowSelector<T>(SelectorView<T> selector) where T : class, IDetailData
		{
			// Selecting a value stores it, relabels the target, refreshes the field visibility and
			// closes the selector.
			selector.ItemSelected += (s, e2) =>
			{
				divTargetName.Text = e2.Value.Name;
				_selectedData = e2.Value;
				UpdateEditColumn();
				PanelContainer.Instance.Close(selector);
			};
			selector.Unloaded += selector_Unloaded;
			// Recorded so that unloading this window can close the selector.
			_selector = selector;

			// Opens the selector in the shared panel container in place of whatever panel is
			// there.
			PanelContainer.Instance.Replace(selector);
		}

		/// <summary>
		/// Selectors the unloaded.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void selector_Unloaded(object sender, System.EventArgs e)
		{
			// Compares against the sender so that an older selector unloading does not clear a
			// newer one.
			if (_selector == sender)
				_selector = null;
		}

		/// <summary>
		/// Datas the reflect.
		/// </summary>
		private void DataReflect()
		{
			// Assumes _selectedData is set; every caller checks for null first.
			_viewModel.TargetId = _selectedData.Id;
			var data = new CustomizeData ();
			data.Name = this.inputName.Value;
			data.Description = this.textAreaDescription.Value;
			data.EffectText = this.inputEffectText.Value;
			// The special effect input is sent as the Message field.
			data.Message = this.inputSpecialEffectText.Value;
			data.IllustratorName = this.inputIllustrator.Value;
			data.Image = this._imageUrl;
			_viewModel.CustomizeData = data;
		}

		/// <summary>
		/// Buttons the upload_ clicked.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void ButtonUpload_Clicked(object sender, HtmlElementEventArgs e)
		{
			UploadImage();
		}

		/// <summary>
		/// Handles the button preview clicked event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void ButtonPreview_Clicked(object sender, HtmlElementEventArgs e)
		{
			if (_selectedData == null)
			{
				UserDataManager.MainView.LogView.AddMessage("対象を指定してください。");
				return;
			}
			// Copies the current form values into the view model so the preview shows the latest
			// edits.
			DataReflect ();
			_viewModel.Preview ();
		}

		/// <summary>
		/// Handles the cancel button clicked event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void ButtonCancel_Clicked(object sender, HtmlElementEventArgs e)
		{
			Window.Close();
		}

		/// <summary>
		/// Handles the ok button clicked event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void ButtonOK_Clicked(object sender, HtmlElementEventArgs e)
		{
			if (_selectedData == null)
			{
				UserDataManager.MainView.LogView.AddMessage("対象を指定してください。");
				return;
			}
			DataReflect ();

			// The returned id is kept so that the same loading indicator is closed when Send
			// finishes.
			string id = DependencyUtility.Current.ShowLoading("Set as unique..");
			_viewModel.Send().ContinueWithOnDispatcher(p=>
				{
					DependencyUtility.Current.CloseLoading(id);
					// The window closes only on a true result; otherwise it stays open with its
					// inputs intact.
					if (p.Result)
					{
						Window.Close();
					}
				});
		}

		/// <summary>
		/// Gets the width of the window.
		/// </summary>
		/// <value>The width of the window.</value>
		public override double WindowWidth
		{
			// Fixed window width of 700.
			get{ return 700; }
		}

		/// <summary>
		/// Initializes the component.
		/// </summary>
		void InitializeComponent()
		{
			container = FindElement("container");
			divTargetName = FindElement("divTargetName");
			buttonSelectSkill = FindElement("buttonSelectSkill");
			buttonSelectItem = FindElement("buttonSelectItem");
			inputName = FindElement<TextBox>("inputName");
			divImageName = FindElement("divImageName");
			imageUpload = FindElement<Image>("imageUpload");
			divButtonUpload = FindElement("divButtonUpload");
			buttonUpload = FindElement("buttonUpload");
			inputIllustrator = FindElement<TextBox>("inputIllustrator");
			textAreaDescription = FindElement<TextBox>("textAreaDescription");
			divEffectText = FindElement("divEffectText");
			inputEffectText = FindElement<TextBox>("inputEffectText");
			divSpecialEffectText = FindElement("divSpecialEffectText");
			inputSpecialEffectText = FindElement<TextBox>("inputSpecialEffectText");
			divButtonOK = FindElement("divButtonOK");
			buttonOK = FindElement("buttonOK");
			buttonPreview = FindElement("buttonPreview");
			buttonCancel = FindElement("buttonCancel");
		}
	}
}
