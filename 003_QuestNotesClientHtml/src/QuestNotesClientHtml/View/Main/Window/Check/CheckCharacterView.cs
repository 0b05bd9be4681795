/*
 * Shows one character's row in a check window: name, face image, a signed status bonus for the
 * chosen Status and a bonus for the skill whose id equals SkillId. The constructor only binds
 * element fields and hooks Loading. Character, Status and SkillId are read in that handler, so
 * they must be set before the control loads.
 */
using System;
using System.Linq;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Window.Check
{
	/// <summary>
	/// define CheckCharacterView
	/// </summary>
	public class CheckCharacterView : HtmlControlBase
	{

        #region declaration

        HtmlElement container;
        HtmlElement divIcon;
        Image thumbnail;
        HtmlElement spanName;
        HtmlElement divStatus;
        HtmlElement spanCharacterStatus;
        HtmlElement divSkillBonus;
        HtmlElement spanBonus;

        #endregion

        #region プロパティ

        #region "property : Status"
        public Statuses Status { get; set; }
        #endregion

        public Character Character { get; set; }

        public string SkillId { get; set; }

        #endregion // end region on プロパティ

        #region コンストラクタ

        public CheckCharacterView ()
		{
			InitializeComponent();

            Loading += CheckCharacterView_Loading;
		}

        /// <summary>
        /// Character must be non-null by now. Each part of the row is either filled in or hidden,
        /// depending on the data.
        /// </summary>
        void CheckCharacterView_Loading (object sender, EventArgs e)
        {
            spanName.Text = Character.Name;
            thumbnail.Source = Character.ActualFaceImage;
            if (Status == Statuses.NoConstraint)
            {
                (divStatus as HtmlElement).Visibility = Visibility.none;
            }
            else
            {
                // The number comes from Character.GetStatusBonusValue for the selected Status and
                // is formatted with its sign by MathUtility.
                spanCharacterStatus.Text = MathUtility.GetSignedValueString(Character.GetStatusBonusValue(Status));
            }
            // Only the first skill whose Skill.Id matches SkillId is used. With no match, the
            // skill bonus block is hidden rather than showing a value.
            var skill = Character.SkillList.List
                .Where(p => p.Skill.Id == SkillId)
                .FirstOrDefault();
            if (skill != null)
            {
                // The displayed bonus is the skill level plus 4; for example, level 2 shows "6".
                spanBonus.Text = ( skill.Level + 4).ToString ();
            }
            else
            {
                (divSkillBonus as HtmlElement).Visibility = Visibility.none;
            }

        }

        #endregion // end region on コンストラクタ

        /// <summary>
        /// Looks up each template element by id. This runs first in the constructor, because the
        /// Loading handler writes to these fields.
        /// </summary>
        void InitializeComponent()
        {
            container = FindElement("container");
            divIcon = FindElement("divIcon");
            thumbnail = FindElement<Image>("thumbnail");
            spanName = FindElement("spanName");
            divStatus = FindElement("divStatus");
            spanCharacterStatus = FindElement("spanCharacterStatus");
            divSkillBonus = FindElement("divSkillBonus");
            spanBonus = FindElement("spanBonus");
        }

	}
}
