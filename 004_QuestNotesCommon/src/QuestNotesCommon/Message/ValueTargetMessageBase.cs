/*
 * Callback message base carrying an integer Value and a target character Id as data members.
 */
using System.Runtime.Serialization;

namespace QuestNotesCommon.Message
{
	/// <summary>
	/// ターゲットに対してなにか行われた事などをサーバーを通して伝えるメッセージ
	/// </summary>
	public class ValueTargetMessageBase : CallbackMessageBase
	{
		[DataMember]
		public int Value
		{
			get;
			set;
		}

		[DataMember]
		public string TargetCharacterId
		{
			get;
			set;
		}
	}
}
