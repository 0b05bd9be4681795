/*
 * Applies an EquipMessage to a character already in CharacterContainer. A non-empty item id is
 * resolved through CharacterItemContainer.GetOrLoadAsync and equipped when found, while an empty
 * id unequips the slot. Both paths call ShowMessage before changing the slot and RefreshRevision
 * after it. Unknown characters and items that resolve to null are ignored.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
    [ConsumerType(typeof(EquipMessage))]
    public class EquipMessageConsumer : MessageConsumerBase<EquipMessage>
    {
        public override void Invoke()
        {
            var character = DataContainerManager.CharacterContainer.Get(this.Message.TargetCharacterId);
            if (character != null)
            {
                if (!string.IsNullOrEmpty(this.Message.CharacterItemId))
                {
                    // Equip runs in the continuation, so the slot changes only after the item load
                    // finishes; a null result leaves the equipment untouched.
                    DataContainerManager.CharacterItemContainer.GetOrLoadAsync(this.Message.CharacterItemId).ContinueWithOnDispatcher(p =>
                    {
                        if (p.Result != null)
                        {
                            Equip(character, p.Result);
                        }
                    });
                }
                else
                {
                    Unequip(character);
                }
            }
        }

        private void Unequip(Character character)
        {
            //装備変更前に呼び出さないと、情報が変わってしまう
            character.Equip.ShowMessage(null, this.Message.EquipPosition);
            character.Equip.Unequip(this.Message.EquipPosition);
            character.RefreshRevision();
        }

        private void Equip(Character character, CharacterItem item)
        {
            character.Equip.ShowMessage(item, this.Message.EquipPosition);
            character.Equip.Equip(item.Id, this.Message.EquipPosition);
            character.RefreshRevision();
        }
    }
}
