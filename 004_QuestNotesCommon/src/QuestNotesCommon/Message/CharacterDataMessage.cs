/*
 * Callback message carrying a character data value as a string, tagged with its CharacterDataType.
 */
namespace QuestNotesCommon.Message
{
	using System.Runtime.Serialization;

	public class CharacterDataMessage : CallbackMessageBase
	{
		[DataMember]
		public string Value { get; set; }

		[DataMember]
		public CharacterDataType Type { get; set; }
	}
}
