/*
 * Timeline entry for one character's action that can be paired with a reaction item and carries
 * horizontal layout values. The constructor copies the acting character's name and face image,
 * flags effects aimed at the user, and computes Width and Left from the effect's delay and the
 * speed values. Setting ReactionData mirrors the reaction's name and thumbnail and raises
 * notifications for every dependent binding. Edits to ReactionWills are written into the paired
 * reaction's action data.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model;
using System.Collections.Specialized;
using QuestNotesCommon.Interface;

namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
	public class TacticsReactionItem : TacticsActionItem
	{
		/// <summary>
		/// Base pixel width per delay step before the speed spacing is added.
		/// </summary>
		public const int ItemWidth = 35;

		[Bindable]
		public string CharacterName { get; set; }

		[Bindable]
		public string CharacterThumbnail { get; set; }

		private TacticsItemBase ReactionDataField;
		[Bindable]
		public virtual TacticsItemBase ReactionData
		{
			get { return this.ReactionDataField; }
			set
			{
				// Assigning the same reference raises no notifications.
				if (this.ReactionDataField != value)
				{
					this.ReactionDataField = value;
					if (this.ReactionData != null)
					{
						this.ReactionName = ReactionData.Name;
						this.ReactionThumbnail = ReactionData.Thumbnail;
					}
					else
					{
						this.ReactionName = null;
						this.ReactionThumbnail = null;
					}
					RaisePropertyChanged(Capitalize.With("ReactionData"));
					// HasReactionData is computed, so its change must be raised here; its empty
					// setter ignores binding writes.
					RaisePropertyChanged(Capitalize.With("HasReactionData"));
					RaisePropertyChanged(Capitalize.With("ReactionName"));
					RaisePropertyChanged(Capitalize.With("ReactionThumbnail"));
				}
			}
		}

		[Bindable]
		public string ReactionName { get; set; }
		
		[Bindable]
		public string ReactionThumbnail { get; set; }

		[Bindable]
		public ObservableCollection<WillType> ReactionWills { get; set; }

		[Bindable]
		public bool HasReactionData { get { return ReactionData != null; } set { } }

		[Bindable]
		public int Width { get; set; }

		[Bindable]
		public int Left { get; set; }

		public TacticsReactionItem(ActionDataBase actionData, int speedDistinct, int speedIndex)
			: base(actionData)
		{
			var character = actionData.Character;
			this.CharacterName = character.Name;
			this.CharacterThumbnail = character.ActualFaceImage;
			this.IsOwnTarget = actionData.EffectableData.TargetSpecialType == TargetType.Own;

			// Each speed index shifts the item 8 px right, e.g. index 2 gives Left 16, and
			// GetLayoutWidth shrinks the width by the same margin.
			int margin = speedIndex * 8; 
			this.Width = GetLayoutWidth(actionData, speedDistinct, margin);
			this.Left = margin;

			this.ReactionWills = new ObservableCollection<WillType>();
			// ReactionWills starts empty and is separate from the base Wills, which keeps its own
			// handler for ActionData.
			this.ReactionWills.CollectionChanged += Wills_CollectionChanged;
		}
		
		void Wills_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Requires ReactionData to be set; a change while it is null throws.
			this.ReactionData.ActionData.Wills = this.ReactionWills.ToList();
		}

		public TacticsReactionItem()
		{
		}

		private static int GetLayoutWidth(IActionData actionData, int speedDistinct, int margin)
		{
			// Example: delay 3, speedDistinct 2, margin 16 gives 3 * (35 + 16) - 16 = 137.
			return actionData.EffectableData.GetDelay() * (ItemWidth + (speedDistinct * 8)) - margin;
		}
	}
}
