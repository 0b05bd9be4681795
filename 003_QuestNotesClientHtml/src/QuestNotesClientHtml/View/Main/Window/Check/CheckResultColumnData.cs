/*
 * Holds the labels for one result column: result text, character name, thumbnail source and
 * success flag. Each is marked DataMember for serialization. CheckResultWindowView fills one per
 * result.
 */
using System.Runtime.Serialization;
using PhoneGapSharpCore;

namespace QuestNotesClientHtml.View.Main.Window.Check
{
	/// <summary>
	/// define CheckResultColumnData
	/// </summary>
	public class CheckResultColumnData : StructuralObjectBase
	{

        #region プロパティ

        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Thumbnail { get; set; }

        /// <summary>
        /// True for a critical, or for a hit that is not a fumble and is at or above the target
        /// value.
        /// </summary>
        [DataMember]
        public bool IsSuccess { get; set; }

        #endregion // end region on プロパティ

        #region コンストラクタ

        public CheckResultColumnData ()
		{
		}

        #endregion // end region on コンストラクタ
	}
}
