/*
 * Abstract bindable item that copies display fields from an ActionDataBase and keeps its editable
 * Wills collection synced back to that action data. The constructor fills the name, thumbnail, AP
 * and target fields, then subscribes to Wills so that each edit replaces ActionData.Wills.
 * GetRequireAP and GetRequireSP derive costs from the effect data, adjusted by the chosen wills.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;


namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
	public abstract class TacticsItemBase : StructuralObjectBase
	{
		public ActionDataBase ActionData { get; set; }

		[Bindable]
		public bool IsReaction { get; set; }

		[Bindable]
		public int AP { get; set; }

		[Bindable]
		public ObservableCollection<WillType> Wills { get; set; }

		[Bindable]
		public string Name { get; set; }

		[Bindable]
		public string Thumbnail { get; set; }

		[Bindable]
		public string TargetName { get; set; }

		[Bindable]
		public string TargetThumbnail { get; set; }

		[Bindable]
		public string TargetLocation { get; set; }
		
		public TacticsItemBase(ActionDataBase actionData)
		{
			// True only when the action data is the ReactionData subtype.
			this.IsReaction = actionData is ReactionData;

			// The wills are copied into a new collection, so edits reach ActionData only through
			// the change handler.
			this.Wills = new ObservableCollection<WillType>(actionData.Wills);
			this.ActionData = actionData;
			this.Name = actionData.Name;
			this.Thumbnail = actionData.ThumbnailUri;
			this.TargetLocation = actionData.Location.ToString();
			this.AP = actionData.EffectableData.OriginalAP;

			// Target precedence: a character sets the name and thumbnail, NoLocation sets the
			// fixed self label, and an unknown target replaces the location text with "?,?";
			// otherwise the location's ToString is kept.
			if (actionData.TargetCharacter != null)
			{
				SetTargetCharacter(actionData.TargetCharacter);
			}
			else if (actionData.Location == Location.NoLocation)
			{
				TargetName = "自分";
			}
			
			else if (actionData.IsTargetUnknown())
			{
				this.TargetLocation = "?,?";
			}

			this.Wills.CollectionChanged += Wills_CollectionChanged;
		}

		void Wills_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The whole list is replaced on every add or remove.
			ActionData.Wills = Wills.ToList();
		}

		protected void SetTargetCharacter(Character target)
		{
			TargetName = target.Name;
			// TargetThumbnail stays null when the character has no thumbnail URI.
			if (target.ThumbnailImageUri != null)
			{
				TargetThumbnail = target.ThumbnailImageUri.ToUrlString();
			}
		}

		/// <summary>
		/// Leaves Wills and ActionData null, so GetRequireAP and GetRequireSP would throw on an
		/// item built this way.
		/// </summary>
		public TacticsItemBase()
		{
		}

		public int GetRequireAP()
		{
			// LongRun lowers the cost by 3, e.g. AP 5 gives 2; the result is not clamped, so AP 2
			// gives -1.
			if (Wills.Contains(WillType.LongRun))
			{
				return ActionData.EffectableData.AP - 3;
			}

			return ActionData.EffectableData.AP;
		}

		public int GetRequireSP()
		{
			// Back makes the SP cost zero regardless of the effect's SP.
			if (Wills.Contains(WillType.Back))
			{
				return 0;
			}

			return ActionData.EffectableData.SP;
		}
	}
}
