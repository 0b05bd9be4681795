/*
 * Context menu for picking which will type to apply to the given effectable data; it raises
 * Selected with the chosen WillType and then closes itself. The constructor decides which options
 * show before the menu appears. With no data, only the value option is offered; otherwise hit,
 * speed, AP and SP are offered and then pruned by the data's effects and costs. Each option button
 * raises Selected once and closes the menu, Delete raising it with WillType.None. The menu's
 * tutorial shows when it is loaded.
 */
using System;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesClientHtml.View.Common;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
    public class WillSettingViewMenu : ContextMenuBase
    {
        IEffectableData _effectableData;

        HtmlElement container;
        HtmlElement divValue;
        Button buttonValue;
        HtmlElement divHit;
        Button buttonHit;
        HtmlElement divSpeed;
        Button buttonSpeed;
        HtmlElement divAP;
        Button buttonAP;
        HtmlElement divSP;
        Button buttonSP;
        HtmlElement divDelete;
        Button buttonDelete;

        public event EventHandler<EventArgs<WillType>> Selected;
        /// <summary>
        /// Raises Selected with the chosen will; every option handler calls this before
        /// Close(true).
        /// </summary>
        protected virtual void OnSendedPrivatedMessage(WillType will)
        {
            if (Selected != null)
            {
                Selected(this, new EventArgs<WillType>(will));

            }
        }

        public WillSettingViewMenu(IEffectableData effectableData)
        {
            this.InitializeComponent();
            _effectableData = effectableData;
            
            buttonAP.Clicked += buttonAP_Clicked;
            buttonHit.Clicked += buttonHit_Clicked;
            buttonSP.Clicked += buttonSP_Clicked;
            buttonSpeed.Clicked += buttonSpeed_Clicked;
            buttonValue.Clicked += buttonValue_Clicked;
            buttonDelete.Clicked += buttonDelete_Clicked;

            this.Loaded += WillSettingViewMenu_Loaded;

            // Runs once in the constructor after the fields are bound, so the options are fixed
            // before display and later changes to the data are not reflected.
            SetVisibility();
        }

        void WillSettingViewMenu_Loaded(object sender, EventArgs e)
        {
            TutorialUtility.ShowTutorial(TutorialType.WillSettingView_First);
        }

        void buttonDelete_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Delete reports WillType.None through the same event, so listeners receive a clearing
            // choice rather than a separate signal.
            this.OnSendedPrivatedMessage(WillType.None);
            this.Close(true);
        }

        private void SetVisibility()
        {
            // Null data leaves no effects to check, so only the value option is shown; the Delete
            // option is never hidden by this method.
            if (_effectableData == null)
            {
                this.divValue.Visibility = Visibility.Visible;
                this.divHit.Visibility = Visibility.Collapsed;
                this.divAP.Visibility = Visibility.Collapsed;
                this.divSP.Visibility = Visibility.Collapsed;
                this.divSpeed.Visibility = Visibility.Collapsed;
                return;
            }

            this.divValue.Visibility = Visibility.Collapsed;
            this.divAP.Visibility = Visibility.Visible;
            this.divHit.Visibility = Visibility.Visible;
            this.divSP.Visibility = Visibility.Visible;
            this.divSpeed.Visibility = Visibility.Visible;

            // Hit is offered only if RecurrenceCheck finds an effect that is dodgeable.
            if (!EffectUtility.RecurrenceCheck(_effectableData.EffectList, p => p.IsDodgeable))
            {
                this.divHit.Visibility = Visibility.Collapsed;
            }

            // The value option comes back when an effect allows will dice, even though it was
            // collapsed just above.
            if (EffectUtility.RecurrenceCheck(_effectableData.EffectList, p => p.GetEffect().IsEnabledWillDice()))
            {
                this.divValue.Visibility = Visibility.Visible;
            }

            // AP is hidden when the original AP is below 1, for example 0.
            if (_effectableData.OriginalAP < 1)
            {
                this.divAP.Visibility = Visibility.Collapsed;
            }

            // SP applies only to CharacterSkill data; any other effectable data, or a skill whose
            // original SP is 0, hides it.
            var character = _effectableData as CharacterSkill;
            if (character == null || character.OriginalSP == 0)
            {
                this.divSP.Visibility = Visibility.Collapsed;
            }
        }

        private void buttonValue_Clicked(object sender, HtmlElementEventArgs e)
        {
            // The value option reports WillType.Activation.
            this.OnSendedPrivatedMessage(WillType.Activation);
            this.Close(true);
        }

        private void buttonSpeed_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.OnSendedPrivatedMessage(WillType.Speed);
            this.Close(true);
        }

        private void buttonSP_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.OnSendedPrivatedMessage(WillType.SP);
            this.Close(true);
        }

        private void buttonHit_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.OnSendedPrivatedMessage(WillType.Hit);
            this.Close(true);
        }

        private void buttonAP_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.OnSendedPrivatedMessage(WillType.AP);
            this.Close(true);
        }

        /// <summary>
        /// Binds each option's wrapper div and its button by id; SetVisibility toggles only the
        /// wrapper divs.
        /// </summary>
        private void InitializeComponent()
        {
            container = this.FindElement("container");
            divValue = this.FindElement("divValue");
            buttonValue = this.FindElement<Button>("buttonValue");
            divHit = this.FindElement("divHit");
            buttonHit = this.FindElement<Button>("buttonHit");
            divSpeed = this.FindElement("divSpeed");
            buttonSpeed = this.FindElement<Button>("buttonSpeed");
            divAP = this.FindElement("divAP");
            buttonAP = this.FindElement<Button>("buttonAP");
            divSP = this.FindElement("divSP");
            buttonSP = this.FindElement<Button>("buttonSP");
            divDelete = this.FindElement("divDelete");
            buttonDelete = this.FindElement<Button>("buttonDelete");
        }
    }
}
