/*
 * Base for target steps that each narrow, reorder or replace the candidate characters and location
 * held in a TargetResult. Subclasses override SetTargetCharacter and the capability flags. The
 * XmlInclude list lets XmlSerializer write and read every listed subclass through this base type.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Event;
using System.Xml.Serialization;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Target
{
    // アクションを行うキャラクター群に対する指定をここで行います。
    [XmlInclude(typeof(RangeTarget))]
    [XmlInclude(typeof(ActionTarget))]
    [XmlInclude(typeof(TargetActionTarget))]
    [XmlInclude(typeof(CharacteristicTarget))]
    [XmlInclude(typeof(ActorTarget))]
    [XmlInclude(typeof(TargetedTarget))]
    [XmlInclude(typeof(BetweenTarget))]
    [XmlInclude(typeof(LocationTarget))]
    [XmlInclude(typeof(VariableTarget))]
    [XmlInclude(typeof(MultiTarget))]
    [XmlInclude(typeof(AwayTarget))]
    [Bridge.Reflectable(Inherits = true)]
    [XmlInclude(typeof(TriggerTarget))]
    [XmlInclude(typeof(RandomTarget))]
    [XmlInclude(typeof(StatusTarget))]
    public abstract class TargetBase : ISerializedCloneable
    {
        [XmlIgnore]
        public virtual EditableTimingType EditableTimingType { get { return EditableTimingType.All; } }

        /// <summary>
        /// The default does nothing and leaves the result unchanged.
        /// </summary>
        public virtual void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {

        }

        [XmlIgnore]
        public string Name
        {
            get
            {
                return HeaderAttribute.GetText(this);
            }
        }

        [XmlIgnore]
        public string Image
        {
            get
            {
                // Builds a per-type icon path: RangeTarget gives the resource folder followed by
                // RangeTarget.png.
                var folder = DependencyUtility.Current.GetResourcePath("Image/Target/");
                return folder + GetType().Name + ".png";
            }
        }

        /// <summary>
        /// By default only location targets are single-selection; ActorTarget overrides this.
        /// </summary>
        [XmlIgnore]
        public virtual bool IsSingleSelection
        {
            get
            {
                return IsLocationTarget;
            }
        }

        [XmlIgnore]
        public virtual bool IsLocationTarget
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// An adjustment set through ApplyRevision and excluded from XML, so it is not saved with
        /// the target. RangeTarget adds it to its range.
        /// </summary>
        [XmlIgnore]
        protected int Revision { get; private set; }

        public virtual void ApplyRevision(int value)
        {
            Revision = value;
        }
    }
}
