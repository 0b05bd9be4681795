/*
 * Slider with a header for one Statuses value. At load time it collapses either the multi-line or
 * the single-line header, depending on IsSingleLine. It also injects the status name plus its
 * full, left and right label texts read from LabelAttribute. The inner Slider is exposed so
 * callers can read it or handle its events directly.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using System;
namespace QuestNotesClientHtml.View.Common
{
    public class PersonalityView : HtmlControlBase
    {

        #region Field

        private HtmlElement header;
        private HtmlElement singleLineHeader;
        private HtmlElement bar;
        private Slider slider;


        #endregion


        #region Property

        public Slider Slider
        {
            get { return this.slider; }
        }

        public bool IsSingleLine { get; set; }

        public Statuses StatusType { get; set; }

        #endregion

        #region Constructor

        public PersonalityView()
        {
            InitializeComponent();
            Loading += SliderView_Loading;
        }
        #endregion
        #region Event


        /// <summary>
        /// 幅を設定する
        /// </summary>
        public void SetSliderWidth(double value)
        {
            // Adds the width, converted to pixel text, alongside the values the Loading handler
            // injects.
            this.InjectionDictionary.Add("width", PhoneGapSharpCore.Utility.StyleUtility.ToPixelText(value));
        }
        void SliderView_Loading(object sender, EventArgs e)
        {
            // IsSingleLine and StatusType must be set before Loading, since both are read only
            // here.
            if (IsSingleLine)
            {
                this.header.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.singleLineHeader.Visibility = Visibility.Collapsed;
            }
            // The enum member name itself, not its label, goes under type.
            this.InjectionDictionary.Add("type", this.StatusType.ToString());
            this.InjectionDictionary.Add("header", LabelAttribute.GetText(this.StatusType, "full"));
            this.InjectionDictionary.Add("left", LabelAttribute.GetText(this.StatusType, "left"));
            this.InjectionDictionary.Add("right", LabelAttribute.GetText(this.StatusType, "right"));
        }
        #endregion


        private void InitializeComponent()
        {
            this.header = this.FindElement("header");
            this.singleLineHeader = this.FindElement("singleLineHeader");
            this.bar = this.FindElement("bar");
            this.slider = this.FindElement<Slider>("slider");
        } 
    }
}
