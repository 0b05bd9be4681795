/*
 * Edits one status of the character bound as DataContext, within MinValue and MaxValue, by
 * spending and refunding CP. The up and down buttons change the status and CP, then RefreshValue
 * redraws the bonus and CP costs, and CheckCp decides whether raising is allowed. Property changes
 * on the character trigger a refresh when its status, revision or CP changes. SetDefaultMode
 * switches raises to temporary entries in TemporaryStatusChangeData, with a cap of 99 and the down
 * control hidden.
 */
using System;
using System.ComponentModel;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Utility;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Common
{
	public class StatusView : HtmlControlBase
	{
		#region -> Field
		#region -> VariabilityField
		private const string TemporaryCssName = "temporary";
		/// <summary>
		/// Set by SetDefaultMode; it makes raises temporary and leaves the down control hidden.
		/// </summary>
		private bool _isDefaultMode;
		#endregion
		#endregion

		#region -> Prooperty
		#region -> VariabilityProperty


		#region -> StatusType
		public Statuses StatusType { get; set; }
		#endregion

		#region -> Character
		public Character Character
		{
			get { return DataContext as Character; }
		}
		#endregion

		#region -> MinValue
		public int MinValue { get; set; }
		#endregion

		#region -> MaxValue
		public int MaxValue { get; set; }
		#endregion
		#endregion
		#endregion

		#region -> Constructor
		public StatusView()
		{
			this.InitializeComponent();
			// The range defaults to 6 through 20, and SetDefaultMode raises the cap to 99.
			this.MinValue = 6;
			this.MaxValue = 20;
			// Loading injects the header and type text from StatusType, so StatusType needs its
			// value before the view loads.
			this.Loading += this.StatusView_Loading;
			this.Loaded += this.StatusView_Loaded;
			this.buttonUp.Clicked += this.buttonUp_Clicked;
			this.buttonDown.Clicked += this.buttonDown_Clicked;
			this.DataContextChanged += this.StatusView_DataContextChanged;
		}

		void StatusView_DataContextChanged(object sender, EventArgs e)
		{
			// Requires the new DataContext to be a Character, since Character is null otherwise.
			this.Character.PropertyChanged += this.Character_PropertyChanged;
			this.RefreshValue();
		}

		private void Character_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// For a StatusType X, a refresh happens on CharacterBase.X,
			// CharacterBase.RevisionData.X or the CP path, because each of these changes the shown
			// value or the costs.
			var propertyName = string.Format("{0}.{1}",
			                                 typeof (CharacterBase).Name,
			                                 this.StatusType.ToString());
			var revisionPropertyName = string.Format("{0}.{1}.{2}", typeof (CharacterBase).Name, typeof (RevisionData).Name,
			                                         this.StatusType.ToString());
			if (e.PropertyName == propertyName
			    || e.PropertyName == revisionPropertyName
			    || e.PropertyName == "CharacterBase.PlayerCharacter.CP")
			{
				this.RefreshValue();
			}
			// A TemporaryStatusChangeData notification removes the temporary styling that the up
			// button adds.
			if (e.PropertyName == PhoneGapSharpCore.Capitalize.With("TemporaryStatusChangeData"))
			{
				this.spanValue.RemoveCssClass(TemporaryCssName);
			}
		}
		#endregion
		#region -> Method
		#region -> PublicMethod


		public void SetDefaultMode()
		{
			this._isDefaultMode = true;
			this.divPrevious.Visibility = Visibility.Hidden;
			this.MaxValue = 99;
		}

		private void StatusView_Loaded(object sender, EventArgs e)
		{
			this.RefreshValue();
		}

		public void buttonDown_Clicked(object sender, HtmlElementEventArgs e)
		{
			var currentValue = this.Character.GetStatusValue(this.StatusType);
			// The refund is the previous-step CP for the current value, taken before the status
			// drops, so it matches the step being undone.
			if (this.MinValue != currentValue)
			{
				this.Character.CharacterBase.PlayerCharacter.CP +=
					StatusUtility.GetRequiprePrevisouCP(currentValue);
				this.Character.ChangeStatus(this.StatusType, false);
				this.RefreshValue();
			}
		}

		public void buttonUp_Clicked(object sender, HtmlElementEventArgs e)
		{
			var currentValue = this.Character.GetStatusValue(this.StatusType);
			// The cap stops raising only when the value equals MaxValue exactly.
			if (this.MaxValue != currentValue)
			{
				// The cost is negated so that adding it to CP spends it. In default mode the
				// status and CP stay as they are, and the raise is recorded as a temporary change
				// with that negative amount.
				var cp = -1*StatusUtility.GetRequipreNextCP(currentValue);
				if (this._isDefaultMode)
				{
					this.spanValue.AddCssClass(TemporaryCssName);
					this.Character.TemporaryStatusChangeData.Add(this.StatusType, cp);
				}
				else
				{
					this.Character.ChangeStatus(this.StatusType, true);
					this.Character.CharacterBase.PlayerCharacter.CP += cp;
				}
				this.RefreshValue();
			}
		}

		private void RefreshValue()
		{
			var originalValue = this.Character.GetStatusValue(this.StatusType);
			var bonus = this.Character.GetStatusBonusValue(StatusType);
			// ボーナスは常に±で記載する
			this.spanBonus.Text = QuestNotesCommon.Utility.MathUtility.GetSignedValueString(bonus, true, true, null);
			this.spanNextRequire.Text = StatusUtility.GetRequipreNextCP(originalValue)
				.ToString();
			this.spanPreviousRequire.Text = StatusUtility
				.GetRequiprePrevisouCP(originalValue)
				.ToString();
			// In default mode the down control stays as SetDefaultMode left it.
			if (!_isDefaultMode)
			{
				this.SetDownVisibility(VisibilityUtility.ToVisible(originalValue != this.MinValue));
			}
			CheckCp();
		}

		public void SetDownVisibility(Visibility visibility)
		{
			this.divPrevious.Visibility = visibility;
		}

		public void SetUpVisibility(Visibility visibility)
		{
			this.divNext.Visibility = visibility;
		}

		/// <summary>
		/// Raising is hidden during a quest, when ActualLevel is nonzero, or when CP is below the
		/// next cost; otherwise it is hidden only at MaxValue.
		/// </summary>
		public void CheckCp()
		{
			// ↑が不許可
			var value = this.Character.GetStatusValue(this.StatusType);
			var cp = StatusUtility.GetRequipreNextCP(value);
			if (UserDataManager.IsInQuest())
			{
				this.SetUpVisibility(Visibility.Hidden);
				return;
			}
			if (this.Character.ActualLevel != 0)
			{
				this.SetUpVisibility(Visibility.Hidden);
				return;
			}
			if (this.Character.CharacterBase.PlayerCharacter.CP < cp)
			{
				this.SetUpVisibility(Visibility.Hidden);
				return;
			}
			this.SetUpVisibility(VisibilityUtility.ToVisible(value != this.MaxValue));
		}

		private void StatusView_Loading(object sender, EventArgs e)
		{
			this.InjectionDictionary.Add("header", this.GetHeader());
			this.InjectionDictionary.Add("type", this.StatusType.ToString());
		}

		public string GetHeader()
		{
			// Returns the full label text for StatusType from its LabelAttribute.
			return LabelAttribute.GetText(this.StatusType, "full");
		}
		#endregion
		#endregion

		#region UI definition
		HtmlElement spanValue;
		HtmlElement spanValueRevision;
		HtmlElement spanBonus;
		HtmlElement divNext;
		HtmlElement buttonUp;
		HtmlElement spanNextRequire;
		HtmlElement divPrevious;
		HtmlElement buttonDown;
		HtmlElement spanPreviousRequire;

		void InitializeComponent()
		{
			this.spanValue = this.FindElement("spanValue");
			this.spanValueRevision = this.FindElement("spanValueRevision");
			this.spanBonus = this.FindElement("spanBonus");
			this.divNext = this.FindElement("divNext");
			this.buttonUp = this.FindElement("buttonUp");
			this.spanNextRequire = this.FindElement("spanNextRequire");
			this.divPrevious = this.FindElement("divPrevious");
			this.buttonDown = this.FindElement("buttonDown");
			this.spanPreviousRequire = this.FindElement("spanPreviousRequire");
		}
		#endregion
	}
}
