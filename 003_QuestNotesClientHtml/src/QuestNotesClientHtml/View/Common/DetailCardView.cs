/*
 * Shows one entity as a detail card: the right card view is built from the runtime type of
 * DetailData, the text and images are filled in, and page script is asked to place, drag and
 * format it. Refresh is the entry point, and the view's own Loaded handler calls it once. Refresh
 * clears the control, lets SetCardView build the card into cardViewContainer, then parses the
 * content asynchronously and writes the fields on the dispatcher. The whole control stays hidden
 * until the built card view raises Loaded. AsAbosolute positions the card, and the script-callable
 * methods route pan, detail and link events back into .NET.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using PhoneGapSharpCore.Utility;
using QuestNotesClientHtml.Model;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Utility;
using TaskUtility = QuestNotesCommon.Utility.TaskUtility;
using QuestNotesClientHtml.View.Common.Card;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View.Common
{
    public partial class DetailCardView : HtmlControlBase
    {
        #region Fields.

        /// <summary>
        /// The card view built by the latest SetCardView call; its Loaded event makes this control
        /// visible.
        /// </summary>
        private HtmlControlBase _cardView;
        /// <summary>
        /// Backing value for OverlayVisibility, kept apart from the CSS class it drives.
        /// </summary>
        private Visibility _overlayVisibility;
        private IDetailData _currentDetailData;

        #endregion

        #region Propeties.

        /// <summary>
        /// Gets or sets a value indicating whether the overlay is displayed.
        /// </summary>
        public Visibility OverlayVisibility
        {
            // Returns the stored value only, not the container's current CSS classes.
            get { return _overlayVisibility; }
            set
            {
                _overlayVisibility = value;
                // Only Visible adds the "disable" class; any other value, Hidden included, removes
                // it.
                if( value == Visibility.Visible)
                {
                    this.Container.AddCssClass("disable");
                }
                else
                {
                    this.Container.RemoveCssClass("disable");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Action of the card.
        /// </summary>
        public ActionDataBase Action { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether the card is draggable.
        /// </summary>
        public bool IsDraggable { get; set; }

        /// <summary>
        /// Gets or sets the cards detail data.
        /// </summary>
        public IDetailData DetailData { get; set; }

        public HtmlElement Container { get { return this.container; } }

        #endregion

        #region Constructors.

        public DetailCardView()
        {
            // Set on the field, not the property, so the container's CSS is not touched before
            // InitializeComponent has found the elements.
            _overlayVisibility = Visibility.Hidden;
            this.InitializeComponent();
            // Hidden at first; SetCardView's Loaded handler shows the control once the inner card
            // has loaded.
            this.Visibility = Visibility.Hidden;

            this.Loaded += this.DetailCardView_Loaded;
        }

        private void DetailCardView_Loaded(object sender, EventArgs e)
        {
            // IsDraggable is read once, at load time, so it must be set before the control loads
            // to have any effect.
            if (this.IsDraggable)
            {
                this.Invoke("setDraggable");
            }

            this.Refresh();
        }

        #endregion

        #region Public Methods.

        /// <summary>
        /// Refresh showed data.
        /// </summary>
        public Task Refresh()
        {
            // With no data there is nothing to draw, so an already completed task is returned.
            if (this.DetailData == null)
            {
                return TaskUtility.True;
            }

            // Skips rebuilding when the shown data has the same Id as the new data.
            if (_currentDetailData != null && _currentDetailData.Id == this.DetailData.Id)
            {
                return TaskUtility.True;
            }

            // The old card is cleared before SetCardView adds a new one to cardViewContainer.
            this.Clear();

            this.SetCardView();
            // Content is parsed into fragments, and Load completes asynchronously before any field
            // is written.
            var fragments               = new TextParser(true).Parse(this.DetailData.Content);
            return fragments.Load().ContinueWithOnDispatcher(p =>
            {
                // The fragments are turned into the effect value using this control's Id, then
                // passed to the "setEffectText" script function.
                var effectValue         = new FragmentParser().Parse(fragments, this.Id);
                this.Invoke("setEffectText", effectValue);
                // Newlines in the description are encoded and the result is set as HTML, not text.
                this.spanDescription.Html     = this.DetailData.Description.ReplaceNewLineEncoded();
                this.spanName.Text = this.DetailData.Name;
                this.spanIllust.Text = this.DetailData.IllustratorName;
                this.divRightText.Text = this.DetailData.TextRight;
                this.divItemType.Text = this.DetailData.TypeText;
                // An empty or null ImageUrl blanks the illustration rather than keeping the
                // previous image.
                if (!string.IsNullOrEmpty(this.DetailData.ImageUrl))
                {
                    this.illustrate.Source = UriUtility.ToSecureUrl(this.DetailData.ImageUrl);
                }
                else
                {
                    this.illustrate.Source = "";
                }
                // The thumbnail is used only when the URI exists and its URL string is non-empty;
                // otherwise the icon source is blanked.
                if (this.DetailData.ThumbnailImageUri != null && !string.IsNullOrEmpty(this.DetailData.ThumbnailImageUri.ToUrlString()))
                {
                    this.icon.Source                = UriUtility.ToSecureUrl(this.DetailData.ThumbnailImageUri.ToUrlString());
                }
                else
                {
                    // No Image.
                    this.icon.Source = "";
                }

            });
        }

        #endregion

        #region Private Methods.

        private void SetCardView()
        {
            // The type checks are separate ifs, not else-ifs. Item and Skill are wrapped in
            // CharacterItem and CharacterSkill because the card views take those types.
            if (this.DetailData is Character)
            {
                this.divFrame.AddCssClass("characterFrame");
                var card = new CharacterCardView(this.DetailData as Character);
                this.Add(card, this.cardViewContainer);
                _cardView = card;
            }

            if (this.DetailData is Item)
            {

                var ci                      = new CharacterItem();
                ci.Item                     = this.DetailData as Item;
                this.divFrame.AddCssClass("itemFrame");
                var card                    = new ItemCardView(ci);
                this.Add(card, this.cardViewContainer);
                _cardView                   = card;
            }

            if (this.DetailData is CharacterItem)
            {
                this.divFrame.AddCssClass("itemFrame");
                var card                    = new ItemCardView(this.DetailData as CharacterItem);
                this.Add(card, this.cardViewContainer);
                _cardView                   = card;
            }

            if (this.DetailData is Skill)
            {
                this.divFrame.AddCssClass("skillFrame");
                var card                    = new SkillCardView(new CharacterSkill() { Skill = this.DetailData as Skill });
                this.Add(card, this.cardViewContainer);
                _cardView                   = card;
                this.divRightText.Visibility= Visibility.Hidden;
            }

            // A CharacterSkill that also implements IDefaultAction gets the action frame; any
            // other CharacterSkill gets the skill frame.
            if( this.DetailData is CharacterSkill )
            {
                if (this.DetailData is IDefaultAction)
                {
                    this.divFrame.AddCssClass("actionFrame");
                }
                else
                {
                    this.divFrame.AddCssClass("skillFrame");
                }

                var card                    = new SkillCardView(this.DetailData as CharacterSkill);
                this.Add(card, this.cardViewContainer);
                _cardView                   = card;
                this.divRightText.Visibility = Visibility.Hidden;
            }

            // The handler is attached after the card is built, so the control becomes visible only
            // once the inner card view reports Loaded.
            _cardView.Loaded  += (s, e) => 
            {
                this.Visibility             = Visibility.Visible;
            };
        }

        #endregion

        #region Absolute Methods.

        /// <summary>
        /// Holds the x, y, z-index and rotation written into an inline style for a card that is not
        /// yet loaded.
        /// </summary>
        public class AbsolutePosition
        {
            public AbsolutePosition(double x, double y, double z, double scale, double rotate)
            {
                this.X = x;
                this.Y = y;
                this.Z = z;
                this.Scale = scale;
                this.Rotate = rotate;
            }

            public double X { get; set; }
            public double Y { get; set; }
            public double Z { get; set; }
            public double Scale {get;set;}

            public double Rotate {get;set;}
            public string ToStyle()
            {
                // Uses the invariant culture so decimals keep a dot: x=10.5, y=20, z=3, rotate=15
                // gives "left: 10.5px;top: 20px;  z-index: 3; transform:  rotate(15deg);".
                return string.Format(CultureInfo.InvariantCulture, "width: auto; height:auto;left: {0}px;top: {1}px;  z-index: {2}; transform:  rotate({4}deg);", this.X, this.Y, this.Z, this.Scale,this.Rotate);
            }
        }

        /// <summary>
        /// Before load there is no script to call, so the class and style attributes are written
        /// straight onto the container; after load the "asAbsolute" script function is called with
        /// x and y as pixel text.
        /// </summary>
        public void AsAbosolute(double x, double y, double z, double scale, double rotate)
        {
            if (this.IsLoaded == false)
            {
                this.container.Attributes["class"]                  = "card absolute";
                this.container.Attributes["style"]                  = new AbsolutePosition(x, y, z, scale, rotate).ToStyle();
                return;
            }

            this.Invoke("asAbsolute", x.ToPixelText(), y.ToPixelText(), z, scale, rotate);
        }

        #endregion

        #region Events.

        public event EventHandler<HtmlElementEventArgs> Panned;

        /// <summary>
        /// Called from page script when a pan ends, and raises Panned to .NET subscribers.
        /// </summary>
        [ScriptCallable(typeof(ScriptCaller<DetailCardView>))]
        public virtual void OnPanEnd()
        {
            if( Panned != null)
            {
                Panned(this, new HtmlElementEventArgs());
            }
        }

       	#endregion

        /// <summary>
        /// Called from page script, and passes the clicked detail value on to the static
        /// FragmentParser handler.
        /// </summary>
        [ScriptCallable(typeof(ScriptCaller<DetailCardView, string>))]
        public void OnDetailClicked(string value)
        {
            FragmentParser.OnDetailClicked(value);
        }

        /// <summary>
        /// Called from page script, and passes the clicked link URL on to the static FragmentParser
        /// handler.
        /// </summary>
        [ScriptCallable(typeof(ScriptCaller<DetailCardView, string>))]
        public void OnLinkClicked(string url)
        {
            FragmentParser.OnLinkClicked(url);
        }
    }

}
