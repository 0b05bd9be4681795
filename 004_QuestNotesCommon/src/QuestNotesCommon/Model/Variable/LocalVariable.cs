/*
 * One event-local variable: Id joins the container id and the variable name with "@", and Value
 * raises PropertyChanged and then ValueChanged only when it really changes. Declare and PrivateId
 * are left out of serialization.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using PhoneGapSharpCore;

namespace QuestNotesCommon.Model.Variable
{
    /// <summary>
    /// イベントの実行中だけ有効なローカル変数
    /// </summary>
    [DataContract(IsReference = true)]
    public class LocalVariable : VariableBase, IVariable
    {
        private string ValueField;

        /// <summary>
        /// ID（コンテナのID@変数ID）
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 値
        /// </summary>
        [DataMember]
        public string Value
        {
            get { return ValueField; }
            set
            {
                // Assigning an equal string raises no notifications, so repeated writes of the
                // same value are silent.
                if (ValueField != value)
                {
                    ValueField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(Value)));
                    OnValueChanged();
                }
            }
        }

        /// <summary>
        /// 宣言
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public VariableDeclare Declare { get; set; }

        /// <summary>
        /// 変数ID（コンテナのIDを除いたもの）
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public string PrivateId
        {
            // Everything up to and including the last "@" is cut off: "ctx1@hp" gives "hp",
            // "a@b@c" gives "c", and an Id with no "@" gives the whole Id because LastIndexOf
            // returns -1.
            get { return Id == null ? null : Id.Remove(0, Id.LastIndexOf("@") + 1); }
        }
    }
}
