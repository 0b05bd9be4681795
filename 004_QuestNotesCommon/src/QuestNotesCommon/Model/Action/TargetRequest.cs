/*
 * Holds the single pending target-selection callback for the board and keeps the UI in step with
 * it. Setting RequestAction installs that action's SelectTarget as the callback. Setting Request
 * shows the selection tutorial and a system message, and clearing it closes that message, resets
 * board tip colours and drops RequestAction. SelectTarget checks a clicked object or point,
 * invokes the callback once and then clears it. Each property raises its change event after
 * storing the value, even when the value is unchanged.
 */
using System;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Model.Action
{
    public class TargetRequest
    {
        string _systemMessageId = null;
        ActionDataBase _requestActionData = null;
        IActionData _targetActionData = null;
        /// <summary>
        /// Callback that takes the chosen target id and board location; null when no selection is
        /// pending.
        /// </summary>
        Action<string, Location> _request = null;

        public event EventHandler<EventArgs<Action<string, Location>>> RequestChanged;
        protected virtual void OnRequestChanged(Action<string, Location> request)
        {
            if (RequestChanged != null)
            {
                RequestChanged(this, new EventArgs<Action<string, Location>>(request));
            }
        }


        public event EventHandler<EventArgs<ActionDataBase>> RequestActionChanged;
        protected virtual void OnRequestActionChanged(ActionDataBase request)
        {
            if (RequestActionChanged != null)
            {
                RequestActionChanged(this, new EventArgs<ActionDataBase>(request));
            }
        }


        public event EventHandler<EventArgs<IActionData>> TargetActionChanged;
        protected virtual void OnTargetActionChanged(IActionData request)
        {
            if (TargetActionChanged != null)
            {
                TargetActionChanged(this, new EventArgs<IActionData>(request));
            }
        }
        public Action<string, Location> Request
        {
            get
            {
                return _request;
            }
            set
            {
                if (value != null)
                {
                    // Given to the message so that closing the message also cancels the pending
                    // request.
                    System.Action closeAction = () =>
                    {
                        this.Request = null;
                    };
                    TutorialUtility.ShowTutorial(TutorialType.ActiveTargetSelect);
                    // Only the first request opens a message; replacing one pending request with
                    // another keeps the existing message and its id.
                    if (_request == null)
                    {
                        _systemMessageId = UserDataManager.MainView.SystemMessageView.ViewModel.ShowMessage("ボードかキャラクターをクリックして、対象を選択してください。", 0, closeAction);
                    }

                }
                else if (_request != null)
                {
                    // Setting RequestAction to null does not touch Request, so this does not loop
                    // back into this setter.
                    this.RequestAction = null;
                    UserDataManager.MainView.BoardView.ClearTipColor();
                    UserDataManager.MainView.SystemMessageView.ViewModel.CloseMessage(_systemMessageId);
                    _systemMessageId = null;
                }
                _request = value;
                this.OnRequestChanged(value);
            }
        }

        public ActionDataBase RequestAction
        {
            get
            {
                return _requestActionData;
            }
            set
            {
                _requestActionData = value;
                if (value != null)
                {
                    // Method-group conversion makes the action's own SelectTarget the callback,
                    // and the Request setter then shows the prompt.
                    this.Request = value.SelectTarget;
                }
                this.OnRequestActionChanged(value);
            }
        }

        public IActionData TargetAction
        {
            get
            {
                return _targetActionData;
            }
            set
            {
                _targetActionData = value;
                this.OnTargetActionChanged(value);
            }
        }

        public void SelectTarget(string targetId, Location point)
        {
            var t = UserDataManager.Scene.GetBoardObject(targetId);
            // An object that exists but is not visible is refused with a log message; an unknown
            // id, where the lookup returns null, passes through.
            if (t != null && !t.IsVisible)
            {
                UserDataManager.MainView.LogView.AddMessage("このキャラクターは現在選択できません。", null);
                return;
            }
            if (RequestAction != null)
            {
                var skill = RequestAction.EffectableData as CharacterSkill;
                if (skill != null)
                {
                    // Location-targeted skills accept only a null or empty target id, so clicking
                    // a character is rejected while clicking the board is allowed.
                    if (skill.Skill.TargetSpecialType == TargetType.Location && !string.IsNullOrEmpty(targetId))
                    {
                        UserDataManager.MainView.LogView.AddMessage("この行動は地点指定です。", null);
                        return;
                    }
                }
            }
            if (Request != null)
            {
                // The callback runs before the request is cleared, so any request set inside the
                // callback is cleared by the next line.
                Request(targetId, point);
                Request = null;
            }
        }

        public void Clear()
        {
            // Clears the target action first, then cancels any pending request, which also closes
            // its message.
            this.TargetAction = null;
            this.Request = null;
        }
    }
}
