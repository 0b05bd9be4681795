/*
 * A log entry that serves as the filter context. The text constructor parses the text into
 * fragments, and Content keeps the fragments' flattened text for content filters.
 */
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Log.LogFilter;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Utility;
using System;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Model.Log
{
	using Character = QuestNotesCommon.Model.Entity.Character;
	public class MessageLog : ILogFilterContext
	{
		public MessageLog() { }

		/// <summary>
		/// Parses the text with TextParser and then chains to the fragment constructor; the
		/// character defaults to null for speakerless messages.
		/// </summary>
		public MessageLog(string text, ChatMessageType type, Character character = null)
			: this(
				character,
				new TextParser(true).Parse(text),
				type
				)
		{
		}

		public MessageLog(Character character, FragmentCollection fragments, ChatMessageType type)
		{
			this.Character = character;
			// Content is fixed when the log is constructed as the fragments' text, and
			// ContentLogFilter searches it.
			this.Content = fragments.ToString();
			this.Type = type;

			this.Fragments = fragments;

		}

		public FragmentCollection Fragments { get; private set; }

		public Character Character { get; private set; }
		public string Content { get; private set; }
		public ChatMessageType Type { get; private set; }

		/// <summary>
		/// ログに関連する詳細な情報
		/// </summary>
		public IDetailData DetailData { get; set; }

		public bool IsRead
		{
			get;
			set;
		}


		public override string ToString()
		{
			// Shows the fragments when they exist and falls back to Content only when there is no
			// speaker and no fragments.
			if(Character == null)
			{
				if(Fragments != null)
				{
					return this.Fragments.ToString();
				}
				else
				{
					return this.Content;
				}
			}
			else
			{
				return this.Fragments.ToString();
			}
		}
	}
}
