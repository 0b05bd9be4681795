/*
 * Refills a player character's CP to the maximum for its level and sets all six base stats back to
 * 6.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.Model.Entity;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Character
{
    public  class StatusReseter
    {
		public void Reset(CharacterBase characterBase)
		{
			if (characterBase.PlayerCharacter != null)
			{
				characterBase.PlayerCharacter.CP = Level.GetMaxCP(characterBase.Level);
			}
			characterBase.Strength = 6;
			characterBase.Intelligence = 6;
			characterBase.Sense = 6;
			characterBase.Constitution = 6;
			characterBase.Dexterity = 6;
			characterBase.Agility = 6;
		}

    }
}
