/*
 * Chooses one line of dialogue from several candidates, each with its own target filters. For each
 * TalkData in order, GetTalkData builds the list of attending, non-local characters in the
 * invoker's party and, optionally, drops the previous speaker. It then narrows the list with that
 * entry's targets and returns the first entry that still leaves a speaker. The speaker's ID is
 * stored in the invoker's "__target" variable, which the consumer and the text placeholders read.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Target;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model;
using System.Collections.Generic;
using QuestNotesCommon.Model.Entity;


namespace QuestNotesCommon.Command
{
	using CategoryAttribute = QuestNotesCommon.Attribute.CategoryAttribute;
	using DescriptionAttribute = QuestNotesCommon.Attribute.DescriptionAttribute;
	/// <summary>
	/// セリフ表示命令。
	/// </summary>
	[Header("セリフの表示")]
	[Category("基本")]
	[Description("パーティー内のキャラクターのセリフを表示させます。")]
	public class TalkMessageCommand : MessageCommandBase, ICommandRequireOperation
	{
		/// <summary>
		/// The consumer's message text reads this same variable name through "%__target".
		/// </summary>
		public const string ResultContainerVariableId = "__target";
		/// <summary>
		/// 前回連続して乱数で選択されたキャラクターの選択をスキップして別のキャラクターのセリフを選択するかどうか。
		/// </summary>
		[Header("連続を禁止")]
		[Description("キャラクターを連続して選択しないかを指定します。")]
		public bool IsRequiredDifferentCharacter
		{
			get;
			set;
		}



		/// <summary>
		/// 発言候補を取得または設定します。
		/// </summary>
		[Header("セリフ")]
		[Description("ターゲットとセリフの組み合わせです。")]
		public List<TalkData> TalkDatas
		{
			get;
			set;
		}

		public TalkMessageCommand()
		{
			TalkDatas = new List<TalkData>();
		}

		public override string ToString()
		{
			// Only the first line is shown, cut to 30 characters; a 45-character line shows its
			// first 30.
			var talk = TalkDatas.FirstOrDefault();
			if (talk != null)
			{
				var content = talk.Content;
				if (content.Length > 30)
				{
					content = content.Remove(30);
				}
				return string.Format("[{0}] {1}", Name, content);
			}
			return string.Format("[{0}]", Name);
		}



		public TalkData GetTalkData(EventInvoker invoker)
		{
			// If the invoker's character is not found, no entry is tried and null is returned.
			Model.Entity.Character invokerCharacter = DataContainerManager.CharacterContainer.Get(invoker.InvokerCharacterId);
			if (invokerCharacter != null)
			{
				foreach (var data in this.TalkDatas)
				{
					var targets = new TargetResult();
					// The candidate list is rebuilt for each entry because
					// IsIncludedObjectKnockouted can differ between entries.
					targets.TargetCharacterIds = UserDataManager.Scene.GetAttendCharacters(false, data.IsIncludedObjectKnockouted)
											.Where(p => p.IsSamePartyWith(invokerCharacter.Id) && p.IsLocal == false)
											.Select(p => p.Id)
											.ToList();

					if (IsRequiredDifferentCharacter)
					{
						// Reads the speaker stored by an earlier call. With candidates [a, b] and
						// a previous "a", only b reaches the targets.
						var lastSelected = invoker.VariableContainer.Get(TalkMessageCommand.ResultContainerVariableId);
						if (!string.IsNullOrEmpty(lastSelected) && targets.TargetCharacterIds.Contains(lastSelected))
						{
							targets.TargetCharacterIds.Remove(lastSelected);
						}
					}
					TargetContext targetContext = new TargetContext(invokerCharacter);
					targetContext.Invoker = invoker;
					// Each target in turn gets the same result and context, so the order of
					// Targets can affect the outcome.
					foreach (TargetBase p in data.Targets)
					{
						p.SetTargetCharacter(targets, targetContext);
					}

					// The first remaining ID becomes the speaker. An empty result moves on to the
					// next entry, and when no entry yields a speaker the method returns null.
					var resultId = targets.TargetCharacterIds.FirstOrDefault();
					if (!string.IsNullOrEmpty(resultId))
					{
						// ログに残すため
						invoker.VariableContainer.Set(TalkMessageCommand.ResultContainerVariableId, resultId, false);
						return data;
					}
				}
			}
			return null;
		}
	}



	/// <summary>
	/// セリフのデータ。
	/// </summary>
	[Bridge.Reflectable]
	public class TalkData : ITargetSelector
	{
		/// <summary>
		/// 発言させる対象キャラクター
		/// </summary>
		[Header("ターゲット")]
		[Description("発言させる対象キャラクターを指定します。")]
		public List<TargetBase> Targets
		{
			get;
			set;
		}

		/// <summary>
		/// セリフの内容。
		/// </summary>
		[Header("コンテント")]
		[Description("表示するメッセージの内容を入力します。")]
		public string Content
		{
			get;
			set;
		}

		/// <summary>
		/// 戦闘不能のキャラクターにも影響させるかどうか
		/// </summary>
		[Description("戦闘不能のキャラクターを含めるかを指定します。")]
		[Header("戦闘不能を含める")]
		public bool IsIncludedObjectKnockouted
		{
			get;
			set;
		}

		/// <summary>
		/// Always reads false and discards writes, and XmlIgnore keeps it out of XML serialization.
		/// </summary>
		[XmlIgnore]
		public bool IsIncludedObject
		{
			get
			{
				return false;
			}
			set
			{
				// なにもしない
			}
		}

		public TalkData()
		{
			Targets = new List<TargetBase>();
			Content = "";
		}
	}
}
