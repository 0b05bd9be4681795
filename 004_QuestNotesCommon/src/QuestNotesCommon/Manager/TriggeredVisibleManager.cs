/*
 * Shows and hides controls and board characters by checking their triggers over and over. Start
 * creates a cancellation source and begins ChangeVisibleLoop. The loop runs ChangeVisible through
 * the AsyncContext, waits 300 ms after that pass ends, and schedules itself again until Stop
 * cancels the token. In each pass, every control's command trigger is checked against the current
 * character. When the board-notifier flag is set, every scene character's board-object trigger is
 * checked against that character. A UI change is dispatched only when the trigger result differs
 * from the current visibility.
 */
using System;
using System.Linq;
using System.Threading;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Trigger;

namespace QuestNotesCommon.Manager
{
    /// <summary>
    /// トリガーによる表示設定を行うマネージャー
    /// </summary>
    public class TriggeredVisibleManager
    {
        #region フィールド
        /// <summary>
        /// トークン
        /// </summary>
        private CancellationTokenSource _token;
        #endregion

        /// <summary>
        /// サービスを開始する。
        /// </summary>
        public void Start()
        {
            // Without an AsyncContext there is nothing to schedule the loop on. Start then does
            // nothing, and _token keeps its previous value, which is null if Start never got this
            // far.
            if (UserDataManager.AsyncContext == null)
            {
                return;
            }

            // Each Start makes a new source, and Stop cancels whichever source was made last.
            _token = new CancellationTokenSource();
            ChangeVisibleLoop();
        }

        /// <summary>
        /// サービスを停止する。
        /// </summary>
        public void Stop()
        {
            // Stop before any successful Start finds _token null and does nothing.
            if (_token != null)
            {
                _token.Cancel();
            }
        }

        /// <summary>
        /// 表示の変更を行う
        /// </summary>
        public void ChangeVisible()
        {
            // Triggers need a character for their context, so a pass with no current character
            // changes nothing.
            if (UserDataManager.Character == null)
            {
                return;
            }
            ChangeControlVisible();
            ChangeObjectVisible();
        }

        private void ChangeControlVisible()
        {
            foreach (var item in UserDataManager.ControlManager.GetControls())
            {
                var control = item;
                var trigger = control.Command.Trigger;
                if (trigger == null)
                {
                    continue;
                }
                // Every control is checked against the current user's character, not against any
                // character tied to the control.
                if (trigger.IsTriggered(new TriggerContext(UserDataManager.Character)))
                {
                    // Work is dispatched only when the state actually changes. Controls that stay
                    // the same cost no UI calls on each 300 ms pass.
                    if (!control.IsVisible)
                    {
                        // The property is set through DispatcherBeginInvoke, not directly on the
                        // thread running the pass.
                        UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
                        {
                            control.IsVisible = true;
                        });
                    }
                }
                else
                {
                    if (control.IsVisible)
                    {
                        UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
                        {
                            control.IsVisible = false;
                        });
                    }
                }
            }
        }

        private void ChangeObjectVisible()
        {
            // Board characters are updated only when the flag is set. Otherwise only controls are
            // handled.
            if (!UserDataManager.IsBoardEventNotifier)
            {
                return;
            }

            // Loops over a ToList snapshot of the scene's characters, so a change to the scene
            // during the pass does not break the loop.
            foreach (var item in UserDataManager.Scene.GetCharacters().ToList())
            {
                var character = item;
                if (character.BoardObject == null)
                {
                    continue;
                }
                var trigger = character.BoardObject.Trigger;
                if (trigger == null)
                {
                    continue;
                }
                // Unlike controls, each character's trigger is checked with that same character as
                // its context.
                if (trigger.IsTriggered(new TriggerContext(character)))
                {
                    if (!character.IsVisible)
                    {
                        UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
                        {
                            // Board visibility is changed by sending a message, not by setting
                            // IsVisible here.
                            character.SendChangeVisibilityMessage(true);
                        });
                    }
                }
                else
                {
                    if (character.IsVisible)
                    {
                        UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
                        {
                            character.SendChangeVisibilityMessage(false);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// ループする
        /// </summary>
        private void ChangeVisibleLoop()
        {
            // The next pass is scheduled only after ChangeVisible and the delay have both
            // finished, so passes never overlap. The 300 ms is counted from the end of a pass, so
            // the real period is 300 ms plus the length of the pass.
            UserDataManager.AsyncContext.InvokeHandled(() =>
            {
                ChangeVisible();
            }).ContinueWithHandled((task2) =>
            {
                //処理完了より300ms待機する
                UserDataManager.AsyncContext.Delay(TimeSpan.FromMilliseconds(300))
             .ContinueWithHandled((task3) =>
             {
                 // Cancellation is checked only after the delay. A Stop call lets the current pass
                 // and its wait finish, and then no further pass is started.
                 if (!_token.IsCancellationRequested)
                 {
                     ChangeVisibleLoop();
                 }
             });
            });
        }
    }
}
