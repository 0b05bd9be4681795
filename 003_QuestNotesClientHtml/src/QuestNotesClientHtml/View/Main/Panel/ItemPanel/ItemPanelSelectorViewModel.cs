/*
 * Adds four category toggles (consumable, weapon, protection, other) to the owned-item selector to
 * narrow its item list. Each toggle setter raises its bound property change and then
 * ItemTimingChanged, which ItemView handles by reloading the list. Filter combines the base filter
 * with IsMatchTiming, which rebuilds an ItemTimingFlag from the toggles on every call. When no
 * toggle is on, all four categories are allowed, so clearing every checkbox shows every item
 * rather than none.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using System;

namespace QuestNotesClientHtml.View.Main.Panel.ItemPanel
{
    /// <summary>
    /// アイテムパネルのビューモデルです。
    /// </summary>
    public class ItemPanelSelectorViewModel : OwnItemSelectorViewModel
    {
        #region -Property-
        /// <summary>
        /// 消耗品を取得、設定します。
        /// </summary>
        [Bindable]
        public bool IsConsumableSelected
        {
            get
            {
                return this.IsConsumableSelectedFiled;
            }
            set
            {
                // Assigning the current value is a no-op: no property notification is raised and
                // no reload is triggered.
                if (this.IsConsumableSelectedFiled != value)
                {
                    this.IsConsumableSelectedFiled = value;
                    this.RaisePropertyChanged(Capitalize.With("IsConsumableSelected"));
                    // Raised after the property notification, so a listener that reloads sees the
                    // updated toggle when Filter runs.
                    this.OnItemTimingChanged(new EventArgs());
                }
            }
        }
        bool IsConsumableSelectedFiled;

        /// <summary>
        /// 武器を取得、設定します。
        /// </summary>
        [Bindable]
        public bool IsWeaponSelected
        {
            get
            {
                return this.IsWaponSelectedFiled;
            }
            set
            {
                if (this.IsWaponSelectedFiled != value)
                {
                    this.IsWaponSelectedFiled = value;
                    this.RaisePropertyChanged(Capitalize.With("IsWeaponSelected"));
                    this.OnItemTimingChanged(new EventArgs());
                }
            }
        }
        bool IsWaponSelectedFiled;

        /// <summary>
        /// 防具を取得、設定します。
        /// </summary>
        [Bindable]
        public bool IsProtectionSelected
        {
            get
            {
                return this.IsProtectionSelectedFiled;
            }
            set
            {
                if (this.IsProtectionSelectedFiled != value)
                {
                    this.IsProtectionSelectedFiled = value;
                    this.RaisePropertyChanged(Capitalize.With("IsProtectionSelected"));
                    this.OnItemTimingChanged(new EventArgs());
                }
            }
        }
        bool IsProtectionSelectedFiled;

        /// <summary>
        /// その他を取得、設定します。
        /// </summary>
        [Bindable]
        public bool IsOtherSelected
        {
            get
            {
                return this.IsOtherSelectedFiled;
            }
            set
            {
                if (this.IsOtherSelectedFiled != value)
                {
                    this.IsOtherSelectedFiled = value;
                    this.RaisePropertyChanged(Capitalize.With("IsOtherSelected"));
                    this.OnItemTimingChanged(new EventArgs());
                }
            }
        }
        bool IsOtherSelectedFiled;

        /// <summary>
        /// An item must pass both checks; the category test runs first, so base.Filter is evaluated
        /// only for items in an allowed category.
        /// </summary>
        protected override Predicate<CharacterItem> Filter
        {
            get
            {
                return p => IsMatchTiming(p) && base.Filter(p);
            }
        }
        #endregion

        #region -Event-
        public event EventHandler ItemTimingChanged;
        #endregion

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public ItemPanelSelectorViewModel()
        {
            // The backing fields already default to false and each setter skips equal values, so
            // these assignments raise no events.
            this.IsConsumableSelected = false;
            this.IsOtherSelected = false;
            this.IsWeaponSelected = false;
            this.IsProtectionSelected = false;
        }

        /// <summary>
        /// 選択状態からフラグを取得します。
        /// </summary>
        private ItemTimingFlag GetFlag()
        {
            // Starts empty and ORs in one bit per ticked toggle; e.g. weapon and other ticked
            // gives Weapon | Other.
            var flag = ItemTimingFlag.None;

            if (this.IsConsumableSelected)
            {
                flag |= ItemTimingFlag.Consumable;
            }

            if (this.IsWeaponSelected)
            {
                flag |= ItemTimingFlag.Weapon;
            }

            if (this.IsProtectionSelected)
            {
                flag |= ItemTimingFlag.Protection;
            }

            if (this.IsOtherSelected)
            {
                flag |= ItemTimingFlag.Other;
            }

            // Nothing ticked means no category filtering: the flag becomes all four bits, so an
            // item of any of these kinds passes.
            if (flag == ItemTimingFlag.None)
            {
                flag = ItemTimingFlag.Consumable |
                    ItemTimingFlag.Weapon |
                    ItemTimingFlag.Protection |
                    ItemTimingFlag.Other;
            }

            return flag;
        }

        /// <summary>
        /// Returns true on the first matching test, in the order weapon, protection, consumable,
        /// other. An item flagged both weapon and protective passes when only Protection is ticked.
        /// An item that fits none of the four tests never passes, even with nothing ticked.
        /// </summary>
        private bool IsMatchTiming(CharacterItem item)
        {
            // Recomputed on every call rather than cached, so the result always reflects the
            // current toggles.
            var flag = GetFlag();

            if (item.Item.IsWeapon && flag.HasFlag(ItemTimingFlag.Weapon))
            {
                return true;
            }

            if (item.Item.IsProtective && flag.HasFlag(ItemTimingFlag.Protection))
            {
                return true;
            }

            if (item.Item.ItemType == ItemType.Consumable && flag.HasFlag(ItemTimingFlag.Consumable))
            {
                return true;
            }
            if (item.Item.ItemType == ItemType.Other && flag.HasFlag(ItemTimingFlag.Other))
            {
                return true;
            }
            return false;
        }

        protected virtual void OnItemTimingChanged(EventArgs e)
        {
            // Skips raising when no handler is attached.
            if (this.ItemTimingChanged != null)
            {
                this.ItemTimingChanged(this, e);
            }
        }
    }
}
