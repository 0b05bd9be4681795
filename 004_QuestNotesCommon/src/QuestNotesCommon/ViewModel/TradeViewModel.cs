/*
 * Tracks one item-and-money trade with another character: the local offer (CharacterItemsOwn,
 * MoneyOwn) and the partner's offer (CharacterItemsTarget, MoneyTarget). SendOrder sends the local
 * offer and SetOrder records the partner's; once both have happened, Readied is raised. Cancel
 * returns the local items to the inventory, while Commit adds the partner's items; both mark the
 * trade completed, raise their event and remove it from UserDataManager.TradeManager.
 */
#pragma warning disable 109

using System;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore;
using System.Collections.ObjectModel;
using QuestNotesCommon.Extend;
using System.ComponentModel;
using System.Collections.Generic;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using System.Linq;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System.Runtime.Serialization;

namespace QuestNotesCommon.ViewModel
{
    using BindableAttribute = PhoneGapSharpCore.Json.BindableAttribute;
    public class TradeViewModel : StructuralObjectBase
    {
        /// <summary>
        /// Raised from CheckReady once both the local and the partner's offers have been set.
        /// </summary>
        public event EventHandler Readied;
        protected virtual void OnReadied()
        {
            if (null != Readied)
            {
                Readied(this, new EventArgs());
            }
        }

        public event EventHandler Ordered;
        protected virtual void OnOrdered()
        {
            if (null != Ordered)
            {
                Ordered(this, new EventArgs());
            }
        }
        public event EventHandler Canceled;
        protected virtual void OnCanceled()
        {
            if (null != Canceled)
            {
                Canceled(this, new EventArgs());
            }
        }
        public event EventHandler Commited;
        protected virtual void OnCommited()
        {
            if (null != Commited)
            {
                Commited(this, new EventArgs());
            }
        }

        /// <summary>
        /// Set by whichever of SendOrder or SetOrder runs first, so the second one raises Readied.
        /// It is never reset, so each later call of either method raises Readied again.
        /// </summary>
        bool _isSettedSide = false;

        public string TargetId { get; set; }

        /// <summary>
        /// Set by Cancel and Commit; nothing in this class reads it.
        /// </summary>
        public bool IsCompleted { get; set; }

        int MoneyOwnField;
        [DataMember]
        public int MoneyOwn { 
            get{return MoneyOwnField;} 
            set{
                    if (MoneyOwnField!=value){
                        MoneyOwnField=value;
                        RaisePropertyChanged(Capitalize.With("MoneyOwn"));
                    }
                } 
        }
        int MoneyTargetField;
        [DataMember]
        public int MoneyTarget { 
            get{return MoneyTargetField;} 
            set{
                    if (MoneyTargetField!=value){
                        MoneyTargetField=value;
                        RaisePropertyChanged(Capitalize.With("MoneyTarget"));
                    }
                } 
        }

        [Bindable]
        public ObservableCollection<CharacterItem> CharacterItemsOwn { get; set; }
        [Bindable]
        public ObservableCollection<CharacterItem> CharacterItemsTarget { get; set; }

        public TradeViewModel()
        {
            this.CharacterItemsOwn = new ObservableCollection<CharacterItem>();
            this.CharacterItemsTarget = new ObservableCollection<CharacterItem>();
        }

        /// <summary>
        /// Characters below level 5 are refused with a notice; the notification is shown but not
        /// awaited.
        /// </summary>
        public bool Validate()
        {
            if (UserDataManager.Character.CharacterBase.Level < 5)
            {
                DependencyUtility.Current.ShowNotifyTaskAsync("レベル5未満の場合は、受け取ることしかできません。", NotifyWindowButton.OK);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Puts every item of the local offer back into the character's inventory and raises
        /// Canceled before the trade is removed from TradeManager, so handlers still find it there.
        /// </summary>
        public void Cancel()
        {
            IsCompleted = true;
            
            foreach (var item in this.CharacterItemsOwn)
            {
                UserDataManager.Character.CharacterBase.CharacterItem.Add(item);
            }

            OnCanceled();
            
            UserDataManager.TradeManager.Remove(this);
        }

        /// <summary>
        /// Records the partner's offered items and money, raises Ordered, then counts this side
        /// toward Readied.
        /// </summary>
        public void SetOrder(IEnumerable<CharacterItem> items , int money)
        {
            foreach (var item in items)
            {
                CharacterItemsTarget.Add(item);
            }

            this.MoneyTarget = money;

            OnOrdered();

            CheckReady();
        }

        /// <summary>
        /// Adds each of the partner's items to the inventory flagged IsNew, raises Commited, then
        /// removes the trade from TradeManager.
        /// </summary>
        public void Commit()
        {
            
            IsCompleted = true;

            foreach (var item in this.CharacterItemsTarget)
            {
                item.IsNew = true;
                UserDataManager.Character.CharacterBase.CharacterItem.Add(item);
            }

            OnCommited();

            UserDataManager.TradeManager.Remove(this);
        }

        /// <summary>
        /// Only the ids of the offered items are sent, together with MoneyOwn; sending counts the
        /// local side toward Readied.
        /// </summary>
        public void SendOrder()
        {
            var message = new TradeMessage();
            message.TargeCharacterId = this.TargetId;
            
            message.CharacterItemIds = this.CharacterItemsOwn.Select(p => p.Id ).ToArray();
            message.Money = this.MoneyOwn;

            UserDataManager.QuestNotesClient.SendMessage(message , false);

            CheckReady();
        }

        public void SendCancelMessage()
        {
            var message = new CancelMessage();
            message.TargetId = this.TargetId;
            message.InviteType = InviteType.Trade;

            UserDataManager.QuestNotesClient.SendMessage(message , false);
        }

        void CheckReady()
        {
            if (_isSettedSide)
            {
                this.OnReadied();
            }

            _isSettedSide = true;
        }

        /// <summary>
        /// Refuses to accept when receiving the partner's items would pass the character's total
        /// capacity; otherwise it logs that it is waiting for the partner and sends an
        /// AcceptMessage for this trade.
        /// </summary>
        public void SendAcceptMessage()
        {
            // An empty partner offer skips the capacity check, so a money-only trade can always be
            // accepted.
            if (UserDataManager.Character.Weight.IsTotalOver(this.CharacterItemsTarget.Count) &&
                this.CharacterItemsTarget.Any())
            {
                UserDataManager.MainView.LogView.AddMessage("所持数が最大のためアイテムを超えるため受け取ることができません。");
                return;
            }

            UserDataManager.MainView.LogView.AddMessage("相手プレイヤーの決定を待っています。");

            var message = new AcceptMessage();
            message.InviteType = InviteType.Trade;
            message.TargetId = this.TargetId;
            UserDataManager.QuestNotesClient.SendMessage(message , false);
        }
    }
}
