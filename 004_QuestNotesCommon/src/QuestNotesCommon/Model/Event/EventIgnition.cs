/*
 * Base types for serialized event trigger settings: the base holds an event id, and the generic
 * subclass adds a trigger type T. ToString builds a display label from the label text of
 * IgnitionType cast to Enum, and appends the event's name when the event manager finds the id.
 * XmlInclude lets BoardEventIgnition be serialized through the base type.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using System;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Event {
	[XmlInclude( typeof( BoardEventIgnition ) )]
	public abstract class EventIgnitionBase : Interface.ISerializedCloneable {
		/// <summary>
		/// イベントIDを取得または設定します。
		/// </summary>
		[Header( "イベント" ), Description( "イベントを設定します。" )]
		public string EventId { get; set; }

		public EventIgnitionBase() {
			// Starts as an empty string rather than null.
			EventId = "";
		}
	}

	/// <summary>
	/// イベント起動条件のベースクラスです。
	/// </summary>
	public class EventIgnition<T> : EventIgnitionBase {
		/// <summary>
		/// イベントの起動条件を取得または設定します。
		/// </summary>
		[Header( "起動条件" ), Description( "イベントの起動条件を指定します。" )]
		public T IgnitionType { get; set; }

		public override string ToString() {
			var type = Attribute.LabelAttribute.GetText( IgnitionType as Enum );
			var e = UserDataManager.EventManager.GetEventData(EventId);
			if ( e != null ) {
				// For example, id E01 with an event named Gate gives "[label] ID：E01:Gate " with a
				// trailing space.
				return string.Format( "[{0}] ID：{1} ", type, EventId + ":" + e.Name );
			} else {
				return string.Format( "[{0}] ID：{1} ", type, EventId );
			}
		}
	}
}
