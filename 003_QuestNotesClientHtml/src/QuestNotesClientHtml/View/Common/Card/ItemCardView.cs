/*
 * Card view for a character item that shows a price tag only for items on a shop and a quill only
 * when customize data exists.
 */
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.View;

namespace QuestNotesClientHtml.View.Common.Card
{
	public class ItemCardView: HtmlControlBase
		, ICardView
	{
		private readonly CharacterItem _characterItem;

		public ItemCardView(CharacterItem characterItem)
		{
			// This runs first because the checks below set the found elements.
			this.InitializeComponent();
			this._characterItem = characterItem;
			//店売りの売値アイコンのため表示を調整
			if (this._characterItem.IsOnShop)
			{
				this.divTag.Visibility = Visibility.Visible;
				// A nonzero Honor takes precedence: the tag gets the honor class and shows, for
				// example, 30H. Otherwise Price shows as, for example, 120L, and the class is not
				// added.
				if (this._characterItem.Honor != 0)
				{
					var black = Color.FromColorCode("#ff886a08");
					this.divTag.AddCssClass("honor");
					this.divPrice.Text = this._characterItem.Honor.ToString() + "H";
				}
				else
				{
					this.divPrice.Text = this._characterItem.Price.ToString() + "L";
				}
			}
			else
			{
				this.divTag.Visibility = Visibility.Hidden;
			}
			if (this._characterItem.HasCustomizeData)
			{
				this.divQuill.Visibility = Visibility.Visible;
			}
			else
			{
				this.divQuill.Visibility = Visibility.Hidden;
			}
		}
		#region UI definition

		HtmlElement container;
		HtmlElement divQuill;
		HtmlElement divTag;
		HtmlElement divPrice;

		private void InitializeComponent()
		{
			this.container = this.FindElement("container");
			this.divQuill = this.FindElement("divQuill");
			this.divTag = this.FindElement("divTag");
			this.divPrice = this.FindElement("divPrice");
		}

		#endregion
	}
}
