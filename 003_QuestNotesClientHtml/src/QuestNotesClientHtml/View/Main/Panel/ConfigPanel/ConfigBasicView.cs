/*
 * Shows the basic settings panel, bound to the user's config data, and swaps a busy notice for the
 * sound section whenever the player character's login status is Busy. The busy state is applied
 * once from the Loading handler. After that it is kept current by a PropertyChanged subscription
 * that Loaded adds and Unloaded removes, so the panel follows status changes only while it is
 * attached.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using System;
using System.ComponentModel;

namespace QuestNotesClientHtml.View.Main.Panel.ConfigPanel
{
    public class ConfigBasicView : HtmlControlBase
    {
        HtmlElement container;
        Slider slider;
        HtmlElement divSound;
        Slider sliderSound;
        HtmlElement divBusyNotification;
        ToggleSwitch selectTutorial;
        ToggleSwitch selectEnableDirectChat;
        ToggleSwitch selectAutoEndActive;
        ToggleSwitch selectAutoDeclare;
        ToggleSwitch selectAutoLevelSync;

        public ConfigBasicView()
        {
            this.InitializeComponent();
            // The config data object becomes the binding source for the sliders and toggle
            // switches found in InitializeComponent.
            this.DataContext = UserDataManager.ConfigData;
            this.Loaded += this.ConfigBasicView_Loaded;
            this.Unloaded += this.ConfigBasicView_Unloaded;
            this.Loading += this.ConfigBasicView_Loading;
        }

        void ConfigBasicView_Loading(object sender, EventArgs e)
        {
            // Sets the initial visibility, because later updates only arrive through
            // PlayerCharacter_PropertyChanged once Loaded has subscribed.
            this.UpdateBusyState();
        }

        void ConfigBasicView_Unloaded(object sender, EventArgs e)
        {
            // Pairs with the subscription in Loaded; without it, each load would add another
            // handler and the view would keep reacting after it is removed.
            UserDataManager.Character.CharacterBase.PlayerCharacter.PropertyChanged -= PlayerCharacter_PropertyChanged;
        }

        void ConfigBasicView_Loaded(object sender, EventArgs e)
        {
            UserDataManager.Character.CharacterBase.PlayerCharacter.PropertyChanged += PlayerCharacter_PropertyChanged;
        }

        private void UpdateBusyState()
        {
            // The two sections are exclusive: exactly one of the busy notice and the sound section
            // is visible at any time.
            if (UserDataManager.Character.CharacterBase.PlayerCharacter.LoginStatus == LoginStatus.Busy)
            {
                this.divBusyNotification.Visibility = Visibility.Visible;
                this.divSound.Visibility = Visibility.Hidden;
            }
            else
            {
                this.divBusyNotification.Visibility = Visibility.Hidden;
                this.divSound.Visibility = Visibility.Visible;
            }
        }

        private void PlayerCharacter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes on the player character are ignored; only LoginStatus affects
            // this view.
            if (e.IsPropertyOf("LoginStatus"))
            {
                this.UpdateBusyState();
            }
        }

        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.slider = this.FindElement<Slider>("slider");
            this.divSound = this.FindElement("divSound");
            this.sliderSound = this.FindElement<Slider>("sliderSound");
            this.divBusyNotification = this.FindElement("divBusyNotification");
            this.selectTutorial = this.FindElement<ToggleSwitch>("selectTutorial");
            this.selectEnableDirectChat = this.FindElement<ToggleSwitch>("selectEnableDirectChat");
            this.selectAutoEndActive = this.FindElement<ToggleSwitch>("selectAutoEndActive");
            this.selectAutoDeclare = this.FindElement<ToggleSwitch>("selectAutoDeclare");
            this.selectAutoLevelSync = this.FindElement<ToggleSwitch>("selectAutoLevelSync");
        }
    }
}
