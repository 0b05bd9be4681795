/*
 * Holds one event definition: an id and a name, the commands to run, nested child events and an
 * invoker type, and raises change notifications through RaisePropertyChanged. Header is built from
 * Id and Name, and Icon is worked out from InvokerType, so setters for those inputs also notify
 * the dependent property. CloneExtend copies the event with Clone and then walks the copy's tree,
 * giving every command a new Guid id.
 */
namespace QuestNotesCommon.Model.Event {
    using Bridge;
    using PhoneGapSharpCore;
    using QuestNotesCommon.Command;
    using QuestNotesCommon.Dependency;
    using QuestNotesCommon.Interface;
    using QuestNotesCommon.Utility;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    
    [Reflectable(Inherits = true)]
    public class EventData : StructuralObjectBase, IEntity, ISerializedCloneable {
        
        private System.Uri IconField;
        
        private string _id;
        
        private string _name;        
        
        private EventInvokerType InvokerTypeField;
        
        public string Header {
            get {
                return this.ToString();
            }
        }
        
        /// <summary>
        /// Parses Id as an integer. int.TryParse leaves result at 0 on failure, so "12" gives 12,
        /// while "abc", "" or a null Id give 0.
        /// </summary>
        public int IdInt {
            get {
                int result = 0;
                int.TryParse(this.Id, out result);
                return result;
            }
        }
        
        /// <summary>
        /// Not written by XmlSerializer. The getter returns null when DependencyUtility.Current is
        /// null or the type is Inherit, and a fixed resource image for Board and Personal. The
        /// stored IconField is returned only for other invoker types, so for those three types a
        /// value given to the setter is kept but not returned.
        /// </summary>
        [XmlIgnore()]
        public System.Uri Icon {
            get {
                if (DependencyUtility.Current == null) {
                    return null;
                }
                if ((this.InvokerType == EventInvokerType.Inherit)) {
                    return null;
                }
                if ((this.InvokerType == EventInvokerType.Board)) {
                    return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath("Image/users.png"));
                }
                if ((this.InvokerType == EventInvokerType.Personal)) {
                    return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath("Image/user.png"));
                }
                return this.IconField;
            }
            set {
                if ((this.IconField != value)) {
                    this.IconField = value;
                    this.RaisePropertyChanged(Capitalize.With("Icon"));
                }
            }
        }
        
        public string Id {
            get {
                return this._id;
            }
            set {
                if ((this.Id != value)) {
                    this._id = value;
                    this.RaisePropertyChanged(Capitalize.With("Id"));
                    // Header is Id and Name joined by ToString, so a change to Id must also notify
                    // Header.
                    this.RaisePropertyChanged(Capitalize.With("Header"));
                }
            }
        }
        
        public string Name {
            get {
                return this._name;
            }
            set {
                if ((this.Name != value)) {
                    this._name = value;
                    this.RaisePropertyChanged(Capitalize.With("Name"));
                    // Header also depends on Name, so both notifications are raised.
                    this.RaisePropertyChanged(Capitalize.With("Header"));
                }
            }
        }
        
        public EventInvokerType InvokerType {
            get {
                return this.InvokerTypeField;
            }
            set {
                if ((this.InvokerTypeField != value)) {
                    this.InvokerTypeField = value;
                    // Icon is derived from InvokerType, so a type change also notifies Icon.
                    this.RaisePropertyChanged(Capitalize.With("Icon"));
                    this.RaisePropertyChanged(Capitalize.With("InvokerType"));
                }
            }
        }

        /// <summary>
        /// 実行するコマンド
        /// </summary>
        public List<CommandBase> CommandList { get; set; }

        /// <summary>
        /// 子イベント。ボード全体で共通か、部分的な分岐のみ利用したイベントかは子イベントの場合はコマンドから読み取る。
        /// </summary>
        public List<EventData> ChildEvent { get; set; }

        /// <summary>
        /// The defaults go through the property setters, so change notifications are raised during
        /// construction. A new event has IdInt 0, Header "0:", empty command and child lists, and
        /// type Inherit, which makes Icon null.
        /// </summary>
        public EventData() {
            this.Id = "0";
            this.Name = "";
            this.CommandList = new List<CommandBase>();
            this.ChildEvent = new List<EventData>();
            this.InvokerType = EventInvokerType.Inherit;
        }
        
        /// <summary>
        /// Joins Id and Name with a colon. For example, Id "3" and Name "Door" give "3:Door";
        /// Header returns this text.
        /// </summary>
        public override string ToString() {
            return (this.Id + (":" + this.Name));
        }
        
        /// <summary>
        /// RecurrenceCloneChild must run on the copy and not on this, so that only the copy's
        /// commands get new ids and the source keeps its own.
        /// </summary>
        public EventData CloneExtend() {
            EventData cloned = this.Clone<EventData>();
            this.RecurrenceCloneChild(cloned);
            return cloned;
        }
        
        /// <summary>
        /// Works only on the eventData passed in, never on this. It gives each command at this
        /// level a new Guid string as its Id and then recurses into every child, so commands at
        /// every depth of the tree are renamed.
        /// </summary>
        private void RecurrenceCloneChild(EventData eventData) {
            foreach (CommandBase command in eventData.CommandList) {
                command.Id = Guid.NewGuid().ToString();
            }
            
            foreach (EventData childEvent in eventData.ChildEvent) {
                this.RecurrenceCloneChild(childEvent);
            }
        }
    }
}
