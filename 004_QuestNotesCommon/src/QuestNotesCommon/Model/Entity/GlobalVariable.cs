/*
 * Models a shared variable whose Value setter raises change notification only on a real change.
 * The entity also derives an unscoped id from Id and reuses the Locker string to hold a
 * JSON-serialized last-update time. Declare and OriginalValue are runtime-only and are left out of
 * both serializers.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using Simple.OData.Client;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// メタ変数エンティティ
    /// </summary>
    [DataContract(IsReference = true)]
    public class GlobalVariable : VariableBase, ISharedVariable
    {
        /// <summary>
        /// ID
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
                // Assigning an equal value does nothing. Otherwise the field is updated first,
                // then PropertyChanged is raised, then OnValueChanged is called, so listeners see
                // the new value.
                if (ValueField != value)
                {
                    ValueField = value;
                    RaisePropertyChanged(Capitalize.With("Value"));
                    OnValueChanged();
                }
            }
        }

        private string ValueField;

        /// <summary>
        /// スコープキー
        /// </summary>
        [DataMember]
        public string ScenarioId { get; set; }

        /// <summary>
        /// ロッカー。二次創作や専用シナリオも目指す場合は全値共有だと一つの創作者だけのものになってしまうのでこれが必要になる
        /// </summary>
        [DataMember]
        public string Locker { get; set; }

        /// <summary>
        /// シナリオエンティティ、ナビゲーションプロパティ
        /// </summary>
        [IgnoreDataMember]
        public virtual Scenario Scenario { get; set; }


        /// <summary>
        /// 宣言、実行時のみ必要な情報であるため宣言より取得し、DB自体には保存しない
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public VariableDeclare Declare { get; set; }

        /// <summary>
        /// ID(スコープキーの除去)
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public string PrivateId
        {
            get
            {
                // Keeps what follows the last "@", so "s1@hp" gives "hp". With no "@", LastIndexOf
                // returns -1, Remove(0, 0) runs and the whole Id comes back. A null Id throws.
                return Id.Remove(0, Id.LastIndexOf("@") + 1);
            }
        }

        /// <summary>
        /// 最終アップデート
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public DateTime LastUpdate
        {
            get
            {
                // Shares storage with Locker, so setting LastUpdate replaces any Locker value, and
                // reading it deserializes whatever Locker holds as a JSON DateTime.
                return SerializeUtility.DeserializeJson<DateTime>(Locker);
            }
            set
            {
                Locker = SerializeUtility.SerializeJson(value);
            }
        }

        /// <summary>
        /// 元の値
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public string OriginalValue { get; set; }
    }
}
