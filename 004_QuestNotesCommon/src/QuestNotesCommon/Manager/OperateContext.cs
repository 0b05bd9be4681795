/*
 * Tracks which character the user is operating. A null field means the user's own character, and
 * any other value is a commanded party member. SetCharacter normalizes the own character to null
 * and raises both change events only on a real change. Manipulate switches a commanded character
 * off when it is picked again, and ValidateIfOwn blocks actions while the user is commanding.
 */
using System;

namespace QuestNotesCommon.Manager
{
    using Character = QuestNotesCommon.Model.Entity.Character;

    /// <summary>
    /// ユーザーが操作するキャラクター(自分のキャラクター、または指揮するパーティーメンバー)を管理するクラスです。
    /// </summary>
    public class OperateContext
    {
        private Character _character;

        /// <summary>
        /// 操作するキャラクターが変わったときに発生します。
        /// </summary>
        public event EventHandler OperatingCharacterChanged;

        /// <summary>
        /// 操作するキャラクターが変わり、行動の手札が変わったときに発生します。
        /// </summary>
        public event EventHandler ActionHandChanged;

        /// <summary>
        /// 操作するキャラクターを取得します。指揮するキャラクターがいなければ自分のキャラクターです。
        /// </summary>
        public Character GetCharacter()
        {
            return this._character ?? UserDataManager.Character;
        }

        /// <summary>
        /// 操作するキャラクターを設定します。nullなら自分のキャラクターに戻します。
        /// </summary>
        /// <param name="character">操作するキャラクター</param>
        public void SetCharacter(Character character)
        {
            // Storing the own character as null keeps a single representation. GetCharacter then
            // falls back to UserDataManager.Character, and the equality check below sees no
            // change.
            if (character != null && UserDataManager.Character != null && character.Id == UserDataManager.Character.Id)
            {
                character = null;
            }
            // This is a reference comparison, so a different object for the same commanded
            // character counts as a change and fires the events again.
            if (this._character == character)
            {
                return;
            }
            this._character = character;
            this.OnOperatingCharacterChanged();
        }

        /// <summary>
        /// 指揮するキャラクターとして選びます。指揮中のキャラクターを選んだ場合は自分のキャラクターに戻します。
        /// </summary>
        /// <param name="character">指揮するキャラクター</param>
        public void Manipulate(Character character)
        {
            // Passing null, or picking the commanded character again (matched by Id), returns
            // control to the own character.
            if (character == null || (this._character != null && this._character.Id == character.Id))
            {
                this.SetCharacter(null);
                return;
            }
            this.SetCharacter(character);
        }

        /// <summary>
        /// 自分のキャラクターを操作しているかを確かめます。指揮中の場合はその旨を表示します。
        /// </summary>
        /// <returns>自分のキャラクターを操作している場合はtrue</returns>
        public bool ValidateIfOwn()
        {
            if (this._character == null)
            {
                return true;
            }
            UserDataManager.MainView.LogView.AddMessage(string.Format("{0}を指揮している間は実行できません。", this._character.Name));
            return false;
        }

        /// <summary>
        /// 自分のキャラクターが変わったときに、操作するキャラクターを自分のキャラクターに戻します。
        /// </summary>
        public void InitUsingCharacter()
        {
            // Unlike SetCharacter, this always raises the events, even when no character was being
            // commanded.
            this._character = null;
            this.OnOperatingCharacterChanged();
        }

        private void OnOperatingCharacterChanged()
        {
            if (this.OperatingCharacterChanged != null)
            {
                this.OperatingCharacterChanged(this, EventArgs.Empty);
            }
            if (this.ActionHandChanged != null)
            {
                this.ActionHandChanged(this, EventArgs.Empty);
            }
        }
    }
}
