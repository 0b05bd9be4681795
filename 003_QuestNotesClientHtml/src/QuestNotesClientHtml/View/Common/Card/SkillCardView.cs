/*
 * Card view for a character skill. Skills whose timing is always-effected hide the whole cost
 * block, and other skills show AP plus the SP, will and HP entries only when those are nonzero.
 * The quill shows when customize data exists.
 */
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.View.Common.Card
{
	public class SkillCardView: HtmlControlBase
		, ICardView
	{
		private readonly CharacterSkill _characterSkill;

		public SkillCardView(CharacterSkill characterSkill)
		{
			this.InitializeComponent();
			this._characterSkill = characterSkill;
			//常時なら消す
			if (this._characterSkill.Skill.SkillTimingType == SkillTimingType.AlwaysEffected)
			{
				// When the cost block is hidden, the AP, SP, will and HP elements are left
				// untouched and keep their markup values.
				this.divCost.Visibility = Visibility.Hidden;
			}
			else
			{
				this.divCost.Visibility = Visibility.Visible;
				this.liAP.Text = this._characterSkill.AP.ToString();
				// Each optional cost follows the same rule: zero hides the entry without setting
				// its text, so SP 0 shows nothing while SP 3 shows 3.
				if (this._characterSkill.SP != 0)
				{
					this.liSP.Text = this._characterSkill.SP.ToString();
					this.liSP.Visibility = Visibility.Visible;
				}
				else
				{
					this.liSP.Visibility = Visibility.Hidden;
				}
				if (this._characterSkill.Skill.Will != 0)
				{
					// Will comes from the skill definition rather than from the character's skill,
					// and HP comes from OriginalHP.
					this.liWill.Text = this._characterSkill.Skill.Will.ToString();
					this.liWill.Visibility = Visibility.Visible;
				}
				else
				{
					this.liWill.Visibility = Visibility.Hidden;
				}
				if (this._characterSkill.OriginalHP != 0)
				{
					this.liHP.Text = this._characterSkill.OriginalHP.ToString();
					this.liHP.Visibility = Visibility.Visible;
				}
				else
				{
					this.liHP.Visibility = Visibility.Hidden;
				}
			}
			if (this._characterSkill.HasCustomizeData)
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
		HtmlElement divCost;
		HtmlElement liAP;
		HtmlElement liSP;
		HtmlElement liHP;
		HtmlElement liWill;

		private void InitializeComponent()
		{
			this.container = this.FindElement("container");
			this.divQuill = this.FindElement("divQuill");
			this.divCost = this.FindElement("divCost");
			this.liAP = this.FindElement("liAP");
			this.liSP = this.FindElement("liSP");
			this.liHP = this.FindElement("liHP");
			this.liWill = this.FindElement("liWill");
		}

		#endregion
	}
}
