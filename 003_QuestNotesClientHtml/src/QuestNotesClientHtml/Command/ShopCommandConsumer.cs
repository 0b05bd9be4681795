/*
 * Opens a shop cart panel for a shop command and completes the command when that panel unloads.
 * Invoke queues Run on the dispatcher and keeps the returned task as InvokingTask. Run picks the
 * item IDs and builds a ShopCartView. It wires the view's Dealed event to Deal with the cart's
 * sell and buy lists, then replaces the current panel with the view. Break also forwards to the
 * cart view once one exists.
 */
using System.Linq;
using System.Threading.Tasks;
using QuestNotesClientHtml.View.Main.Panel.ShopPanel;
using QuestNotesCommon.Command;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.View;

namespace QuestNotesClientHtml.Command
{
    [ConsumerType(typeof(ShopCommand))]
    public class ShopCommandConsumer : ShopCommandConsumerBase, IAsyncCommandConsumer
    {
        /// <summary>
        /// Set in Run, so it stays null until the dispatcher has executed Run, which is why Break
        /// checks it.
        /// </summary>
        IViewer _cartWindowViewer;
        Task _runTask = null;

        public override void Break()
        {
            base.Break();

            if (_cartWindowViewer != null)
            {
                _cartWindowViewer.Break();
            }
        }

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            _runTask = UserDataManager.AsyncContext.DispatcherBeginInvoke(this.Run, eventInvoker);

            return this.TaskSource.Task;
        }

        private void Run(EventInvoker eventInvoker)
        {
            var itemIdList = this.Command.ItemIdList;
            // A non-empty collection variable ID takes precedence over the command's fixed
            // ItemIdList, and the collection read from VariableManager is copied into a list.
            if (!string.IsNullOrEmpty(this.Command.ItemIdCollectionVariableId))
            {
                itemIdList = UserDataManager.VariableManager.GetCollection(this.Command.ItemIdCollectionVariableId, null).ToList();
            }

            //　カート画面表示
            var cartWindow = new ShopCartView(this.Command.ShopType, itemIdList, this.Command.IsHonorShop);

            this._cartWindowViewer = cartWindow;

            //　カートでの取引処理
            cartWindow.Dealed += (s, e) =>
            {
                this.Deal(cartWindow.SellList, cartWindow.BuyList);
            };

            //　カートのタブが閉じられたときの処理
            cartWindow.Unloaded += (s, e) =>
            {
                // Unloading the cart is the only place this consumer completes its task, and
                // TrySetResult ignores any later call once the task has finished.
                this.TaskSource.TrySetResult(true);
            };

            //　カート画面を表示する
            QuestNotesClientHtml.View.PanelContainer.Instance.Replace(cartWindow);
        }

        public override Task<bool> InvokeAsBackground(EventInvoker eventInvoker)
        {
            // Background invocation returns no task at all.
            return null;
        }

        #region IAsyncCommandConsumer メンバ
        public Task InvokingTask
        {
            get
            {
                return this._runTask;
            }
        }
        #endregion
    }
}
