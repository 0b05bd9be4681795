/*
 * Holds a character's temporary equipment and skill entries as two observable lists. Load starts
 * loading every entry and waits for all of them. Update merges one incoming item into the matching
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using PhoneGapSharpCore;
using System.Collections.ObjectModel;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Extend;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Message;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Model.Character
{
	public class TempData : StructuralObjectBase
	{
		public ObservableCollection<TempSkill> TempSkillList
		{
			get;
			set;
		}
		public ObservableCollection<TempEquip> TempEquipList
		{
			get;
			set;
		}
		public TempData()
		{
			this.TempEquipList = new ObservableCollection<TempEquip>();
			this.TempSkillList = new ObservableCollection<TempSkill>();
		}
		public Task Load()
		{
			// Equip loads are listed before skill loads, and both are awaited together through
			// UserDataManager.AsyncContext.
			return UserDataManager.AsyncContext.WhenAll((from p in this.TempEquipList
			select p.Load()).Concat(from p in this.TempSkillList
			select p.Load()));
		}
		/// <summary>
		/// Any item that is not a TempSkill is treated as a TempEquip.
		/// </summary>
		public void Update(TempDataItemBase tempDataItem)
		{
			if (tempDataItem is TempSkill)
			{
				TempSkill tempSkill = tempDataItem as TempSkill;
				TempSkill tempSkill2 = (from p in this.TempSkillList
				where p.SkillId == tempSkill.SkillId
				select p).FirstOrDefault();
				// An existing skill entry is removed. It is put back with the new data unless the
				// update marks it deleted.
				if (tempSkill2 != null)
				{
					this.TempSkillList.Remove(tempSkill2);
					if (!tempSkill.IsDeleted)
					{
						this.TempSkillList.Add(tempSkill);
					}
				}
				else
				{
					this.TempSkillList.Add(tempSkill);
				}
				// The check runs after the list has changed, so the 101st entry is already in
				// place when this throws.
				if (this.TempSkillList.Count > 100)
				{
					throw new InvalidOperationException();
				}
				return;
			}
			TempEquip tempEquip = tempDataItem as TempEquip;
			TempEquip tempEquip2 = (from p in this.TempEquipList
			where p.EquipPosition == tempEquip.EquipPosition
			select p).FirstOrDefault();
			// Keeps one entry per position. The replacement is added at the end of the list.
			if (tempEquip2 != null)
			{
				this.TempEquipList.Remove(tempEquip2);
			}
			this.TempEquipList.Add(tempEquip);
		}
	}
}
