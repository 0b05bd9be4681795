/*
 * Describes a command that places a tip object, holding board-object properties, at an X/Y board
 * location. The location values are variable-backed, and GetTipObject resolves them without an
 * event context to build a TipObject copy at that spot. ToString includes the enter event ID when
 * properties are present.
 */
using System.Xml.Serialization;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// The class-level attributes supply the label, category and description shown for this
    /// command.
    /// </summary>
    [Description("新たにチップオブジェクトを作成します。")]
    [Header("チップオブジェクトの作成")]
    [Category("オブジェクト")]
    [RequiredAPI, Shared]
    public class CreateTipObjectCommand : CommandBase, ILocationCommand
    {
        /// <summary>
        /// プロパティを取得または設定します。
        /// </summary>
        [Description("作成するオブジェクトのプロパティを設定します。")]
        [Header("プロパティ")]
        public BoardObject BoardObject { get; set; }

        /// <summary>
        /// X座標を取得または設定します。
        /// </summary>
        [Header("X")]
        [Description("チップオブジェクトを作成するX座標を設定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        [Required]
        public VariableProperty<int> LocationX { get; set; }

        /// <summary>
        /// Y座標を取得または設定します。
        /// </summary>
        [Header("Y")]
        [Description("チップオブジェクトを作成するY座標を設定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        [Required]
        public VariableProperty<int> LocationY { get; set; }

        /// <summary>
        /// Defaults place the tip at 0,0 with a new, empty property set.
        /// </summary>
        public CreateTipObjectCommand()
        {
            BoardObject = new BoardObject();
            LocationX = 0;
            LocationY = 0;
        }

        /// <summary>
        /// チップオブジェクトを取得します。
        /// </summary>
        /// <returns>チップオブジェクト。</returns>
        public TipObject GetTipObject()
        {
            // Both coordinates are resolved with a null invoker, so no event context is used.
            var location = new Location(this.LocationX.GetActualValue(null), this.LocationY.GetActualValue(null));
            return new TipObject(this.BoardObject) { Location = location };
        }

        /// <summary>
        /// When BoardObject is null, ToString falls back to the command name alone.
        /// </summary>
        public override string ToString()
        {
            if (this.BoardObject != null)
            {
                return string.Format("[{0}]　EイベントID:{1}　", this.Name, this.BoardObject.EnterEventId);
            }
            else
            {
                return string.Format("[{0}]", this.Name);
            }
        }
    }
}
