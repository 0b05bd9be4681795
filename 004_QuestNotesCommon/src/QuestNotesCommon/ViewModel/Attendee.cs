/*
 * Bindable state for one chat participant: a fixed character ID, plus a selected face and an
 * is-writing flag that notify listeners when they change.
 */
using PhoneGapSharpCore;

namespace QuestNotesCommon.ViewModel
{
    /// <summary>
    /// チャットの参加者です。入力中の表示と表情の選択を保持します。
    /// </summary>
    public class Attendee : StructuralObjectBase
    {
        /// <summary>
        /// Backing fields start as null and false.
        /// </summary>
        private string FaceIdField;
        private bool IsWritingField;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characterId">参加者のキャラクターID</param>
        public Attendee(string characterId)
        {
            // Set only here; the private setter keeps the ID fixed for the object's life.
            this.CharacterId = characterId;
        }

        /// <summary>
        /// 参加者のキャラクターIDを取得します。
        /// </summary>
        public string CharacterId { get; private set; }

        /// <summary>
        /// 参加者が選んでいる表情のIDを取得または設定します。
        /// </summary>
        public string FaceId
        {
            get
            {
                return this.FaceIdField;
            }
            set
            {
                // Notifies only on a real change, so setting the same ID again raises nothing.
                if (this.FaceIdField != value)
                {
                    this.FaceIdField = value;
                    this.RaisePropertyChanged(Capitalize.With("FaceId"));
                }
            }
        }

        /// <summary>
        /// 参加者が入力中かを取得または設定します。
        /// </summary>
        public bool IsWriting
        {
            get
            {
                return this.IsWritingField;
            }
            set
            {
                // Uses the same guard as FaceId, so repeated true or false assignments raise no
                // notifications.
                if (this.IsWritingField != value)
                {
                    this.IsWritingField = value;
                    this.RaisePropertyChanged(Capitalize.With("IsWriting"));
                }
            }
        }
    }
}
