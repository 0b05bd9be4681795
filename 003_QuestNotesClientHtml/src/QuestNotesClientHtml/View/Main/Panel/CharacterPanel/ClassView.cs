/*
 * Shows one CharacterClass held in DataContext. The whole view is collapsed while the class is
 * disabled, and the view shows either a level-up button or a next-requirement span. Clicking the
 * button only raises LevelUpClicked; the owner of the view decides what a level-up does. Each
 * PropertyChanged on the class runs the button and span visibility again, and only an IsEnabled
 * change also runs SetVisibility.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using System;

namespace QuestNotesClientHtml.View.Main.Panel.CharacterPanel
{
    public class ClassView : HtmlControlBase
    {
        /// <summary>
        /// Levelupボタンの表示
        /// </summary>
        Visibility _visibility;

        HtmlElement container;
        HtmlElement spanValueRevision;
        HtmlElement buttonUp;
        HtmlElement spanNextRequire;

        /// <summary>
        /// 対象の技能
        /// </summary>
        public CharacterClass CharacterClass
        {
            // Returns null when DataContext is not a CharacterClass.
            get { return this.DataContext as CharacterClass; }
        }

        public event EventHandler LevelUpClicked;
        protected virtual void OnLevelUpClicked(EventArgs e)
        {
            if (LevelUpClicked != null)
            {
                LevelUpClicked(this, e);
            }
        }

        public ClassView(CharacterClass characterClass)
        {
            InitializeComponent();
            // DataContext must be set before the subscription and visibility calls below, because
            // they all read CharacterClass.
            this.DataContext = characterClass;
            buttonUp.Clicked += buttonUp_Clicked;
            CharacterClass.PropertyChanged += CharacterClass_PropertyChanged;
            SetVisibility();
            SetEditVisibility();
        }

        void buttonUp_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.OnLevelUpClicked(new EventArgs());
        }
        void CharacterClass_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            // Every property change below runs SetEditVisibility, but only an IsEnabled change
            // shows or hides the whole view.
            if (e.IsPropertyOf(Capitalize.With("IsEnabled")))
            {
                SetVisibility();
            }
            SetEditVisibility();
        }

        /// <summary>
        /// 表示の不可を制御します。
        /// </summary>
        void SetVisibility()
        {
            if (CharacterClass.IsEnabled)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// LevelUpボタンの表示の有無を制御します。
        /// </summary>
        public void SetEditVisibility()
        {
            buttonUp.Visibility = this.VisiblityLevelUp;
            spanNextRequire.Visibility = GetNextVisibility();
        }



        /// <summary>
        /// Levelupボタンの表示
        /// </summary>
        public Visibility VisiblityLevelUp
        {
            get
            {
                // When CanGetSkill is false, the button is Collapsed whatever value was set;
                // otherwise the stored _visibility is returned.
                if (!CharacterClass.CanGetSkill())
                {
                    return Visibility.Collapsed;
                }
                return _visibility;
            }
            set
            {
                // The setter applies the new value straight away to both the button and the
                // next-requirement span.
                _visibility = value;
                buttonUp.Visibility = this.VisiblityLevelUp;
                spanNextRequire.Visibility = GetNextVisibility();
            }
        }

        /// <summary>
        /// 表示非表示を設定
        /// </summary>
        private Visibility GetNextVisibility()
        {
            // At Level 5 or above the span is hidden. Below 5 it is shown only when the level-up
            // button is not Visible, so the two are never both visible. For example, Level 3 with
            // the button Collapsed shows the span.
            if (CharacterClass.Level >= 5)
            {
                return Visibility.Collapsed;
            }

            if (VisiblityLevelUp == Visibility.Visible)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        void InitializeComponent()
        {
            container = FindElement("container");
            spanValueRevision = FindElement("spanValueRevision");
            buttonUp = FindElement("buttonUp");
            spanNextRequire = FindElement("spanNextRequire");
        }
    }
}
