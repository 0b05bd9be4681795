/*
 * Holds one variable value for a character scenario and raises a property change and the
 * VariableBase change hook only when Value actually changes. Declare and the CharacterScenario
 * navigation are kept out of both XML and data contract output.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using System.Collections.Generic;
using System.Runtime.Serialization;
using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Model.Entity
{
	[DataContract(IsReference=true)]
    public class CharacterVariable : QuestNotesCommon.Model.Variable.VariableBase, QuestNotesCommon.Model.Variable.IVariable, QuestNotesCommon.Interface.IEntity, QuestNotesCommon.Interface.ISerializedCloneable, System.ComponentModel.INotifyPropertyChanged
    {
        // フィールド
        private string ValueField;

        // プロパティ
		[DataMember()]
        public string Id { get; set; }

		[DataMember()]
		public String Value
		{
            get
            {
                return this.ValueField;
            }
            set
            {
                // Assigning an equal string does nothing, so OnValueChanged is not called for
                // repeated writes.
                if (this.ValueField != value)
                {
                    this.ValueField = value;
                    this.RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With("Value"));
                    this.OnValueChanged();
                }
            }
		}

		[DataMember()]
		public String CharacterScenarioId { get; set; }

        [XmlIgnore()]
        [IgnoreDataMember()]
        public virtual CharacterScenario CharacterScenario { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.Serialization.IgnoreDataMemberAttribute()]
        public QuestNotesCommon.Model.Variable.VariableDeclare Declare { get; set; }

        [IgnoreDataMember()]
        [XmlIgnore]
        public string PrivateId
        {
            get
            {
                // Keeps the text after the last "@": the Id "a@b@c" yields "c". An Id without "@"
                // gives LastIndexOf -1, so 0 characters are removed and the whole Id is returned.
                return this.Id.Remove(0, this.Id.LastIndexOf("@")+1);
            }
        }
        
	}
}
