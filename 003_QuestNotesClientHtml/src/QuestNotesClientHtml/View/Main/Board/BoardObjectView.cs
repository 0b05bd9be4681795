/*
 * Draws one character on the board as an HTML control, bound to a small view model that holds the
 * face image and the wills list. The constructor registers itself as the BoardObject's View and
 * subscribes to the object's move and visibility events and to the character's condition
 * collection; the Unloaded handler removes those three subscriptions. Drawing is passed to script
 * functions through base.Invoke with names such as "moveTo", "flash", "showIcon" and
 * "setStealthState". The C# side caches the knockout, stealth and looping-flash state so that
 * Refresh sends only changes. Timed effects return AsyncContext delays of half
 * ConfigData.EffectInterval, which callers can await, and action and target-line changes are
 * raised as events for outside listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Manager;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.View;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using QuestNotesCommon.Model;

using PhoneGapSharpCore.Json;
using System.Collections;
using QuestNotesCommon.Extend;
using QuestNotesClientHtml.View.Common;
using System.Collections.ObjectModel;

namespace QuestNotesClientHtml.View.Main.Board
{
    /// <summary>
    /// Bound data for the markup. Wills is created in the constructor, so ShowWills can clear it
    /// without a null check.
    /// </summary>
    public class BoardObjectViewModel : StructuralObjectBase
    {
        [Bindable]
        public ObservableCollection<WillType> Wills
        {
            get;
            set;
        }

        [Bindable]
        public string FaceImage
        {
            get;
            set;
        }

        public BoardObjectViewModel()
        {
            Wills = new ObservableCollection<WillType>();
        }
    }

    public class BoardObjectView : HtmlControlBase, IBoardObjectView
    {
        /// <summary>
        /// These cached flags mirror what was last sent to the script; Refresh compares them with
        /// the character and invokes only when a value differs.
        /// </summary>
        bool _isKnockouted;
        bool _isStealthed;
        bool _isLoopFlashing;
        /// <summary>
        /// Started by ShowActionIcon with a one-second span; its Ticked handler hides the action
        /// icon and raises ActionHided.
        /// </summary>
        ThrottleTimer _throttleTimerIcon;

        BoardObjectViewModel _viewModel;

        HtmlElement container;
        HtmlElement boardObject;
        HtmlElement divInner;
        HtmlElement divImage;
        HtmlElement canvasBoardObjectInner;
        HtmlElement actions;
        HtmlElement divIcon;
        HtmlElement divWill;
        HtmlElement divName;
        HtmlElement divStealthIcon;
        HtmlElement divConditionIcon;
        NumberShowingView numberShowingView;

        public bool IsManualMove
        {
            // Always false for this view.
            get { return false; }
        }

        public event EventHandler<QuestNotesCommon.Extend.EventArgs<IActionData>> ActionShowed;
        /// <summary>
        /// Each event raiser does nothing when no handler is attached.
        /// </summary>
        protected void OnActionShowed(IActionData data)
        {
            if (ActionShowed != null)
            {
                ActionShowed(this, new QuestNotesCommon.Extend.EventArgs<IActionData>(data));
            }
        }

        public event EventHandler<EventArgs> ActionHided;
        protected void OnActionHided()
        {
            if (ActionHided != null)
            {
                ActionHided(this, new EventArgs());
            }
        }

        public event EventHandler<EventArgs<Location>> TargetLineShowRequested;
        protected void OnTargetLineShowRequested(Location location)
        {
            if (TargetLineShowRequested != null)
            {
                TargetLineShowRequested(this, new EventArgs<Location>(location));
            }
        }

        public event EventHandler<EventArgs<Location>> TargetLineHideRequested;
        protected void OnTargetLineHideRequested(Location location)
        {
            if (TargetLineHideRequested != null)
            {
                TargetLineHideRequested(this, new EventArgs<Location>(location));
            }
        }

        public Character Character
        {
            get;
            private set;
        }

        public BoardObject BoardObject
        {
            get;
            private set;
        }

        public BoardObjectView(Character character)
        {
            InitializeComponent();
            _isKnockouted = false;
            _isStealthed = false;
            _isLoopFlashing = false;

            // The icon timer is wired up here but only started from ShowActionIcon.
            _throttleTimerIcon = new ThrottleTimer(TimeSpan.FromSeconds(1));
            _throttleTimerIcon.Ticked += _throttleTimerIcon_Ticked;

            this.Character = character;
            this.BoardObject = character.BoardObject;
            this.BoardObject.View = this;
            this.BoardObject.UpdateVisibleChange();
            this.BoardObject.Moving += BoardObject_Moving;
            this.BoardObject.VisibleChanged += BoardObject_VisibleChanged;
            character.Condition.CollectionChanged += Condition_CollectionChanged;

            // The initial visibility comes from IsVisible here; later changes arrive through
            // BoardObject_VisibleChanged.
            if (this.BoardObject.IsVisible == false)
            {
                this.Visibility = Visibility.Collapsed;
            }

            this.Loading += BoardObjectView_Loading;
            this.Loaded += BoardObjectView_Loaded;
            this.Unloaded += BoardObjectView_Unloaded;
            this.container.DoubleClicked += container_DoubleClicked;
            // Holding the element reuses the double-click handler, so a long press also selects
            // the object.
            this.container.Holded += container_DoubleClicked;
            this.container.Clicked += container_Clicked;

            _viewModel = new BoardObjectViewModel();
            _viewModel.FaceImage = character.CharacterBase.FaceImage;
            this.DataContext = _viewModel;
        }

        void _throttleTimerIcon_Ticked(object sender, System.EventArgs e)
        {
            HideIcon();
        }


        void BoardObject_VisibleChanged(object sender, System.EventArgs e)
        {
            if (this.BoardObject.IsVisible == true)
            {
                this.Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Undoes only the constructor's subscriptions to the board object and the condition
        /// collection; the Loading, Loaded, timer and container handlers stay attached.
        /// </summary>
        void BoardObjectView_Unloaded(object sender, System.EventArgs e)
        {
            this.BoardObject.Moving -= BoardObject_Moving;
            this.BoardObject.VisibleChanged -= BoardObject_VisibleChanged;
            this.Character.Condition.CollectionChanged -= Condition_CollectionChanged;
        }


        void BoardObjectView_Loading(object sender, EventArgs e)
        {
            divName.Text = this.Character.CharacterBase.Name;
        }

        void Condition_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }


        void container_Clicked(object sender, HtmlElementEventArgs e)
        {
            Flash(false);
            PopupCharacterTagView.Instance.Show(Character.Location);
        }

        void container_DoubleClicked(object sender, HtmlElementEventArgs e)
        {
            // Selection happens only while the layout root view is actually enabled.
            if (UserDataManager.GetLayoutRootView().IsActualEnabled)
            {
                BoardObject.Select();
            }
        }

        void BoardObject_Moving(object sender, MovingEventArgs e)
        {
            // Example: a Speed of 500 gives 0.5. For a skewed direction this is multiplied by √2
            // to about 0.7071, and ToRoundDown(value, 2) is then applied before the value goes to
            // "moveTo".
            double value = (double)e.Speed / 1000;
            if (e.Direction.IsSkew())
            {
                value *= Math.Sqrt(2);
                value = Utility.MathUtility.ToRoundDown(value, 2);
            }

            base.Invoke("moveTo", e.TargetLocation, value);
        }

        void BoardObjectView_Loaded(object sender, System.EventArgs e)
        {
            var color = Character.BoardObject.GetActualColor();
            var camp = this.Character.CharacterBase.CharacterType.ToString();
            // ObjectType.Other overrides the camp name taken from the character type.
            if (Character.BoardObject.ObjectType == ObjectType.Other)
            {
                camp = "Other";
            }

            base.Invoke("append", camp, color);

            var context = new MoveContext
            {
                Location = this.Character.Location,
                Notification = MoveNotificationType.None,
                IsThrough = true
            };

            // Places the object at the character's current location, with IsThrough set and no
            // move notification. Refresh then pushes the knockout and stealth state to the script.
            this.BoardObject.Jump(context);
            Refresh();
        }

        public void ShowNumericMessage(string text, EffectType effect)
        {
            // Example: Heal shows green, Miss shows gray, and any effect not listed, such as plain
            // damage, stays red.
            string color = "red";
            if (effect == EffectType.Recovery ||
                effect == EffectType.Knockout ||
                effect == EffectType.Heal ||
                effect == EffectType.Freeze)
            {
                color = "green";
            }

            if (effect == EffectType.Miss)
            {
                color = "gray";
            }

            this.numberShowingView.ShowPop(text, color);
        }

        public void ShowConditionIcon(Condition condition)
        {
            string imageDataFormat = "url(\"{0}\")";
            imageDataFormat = string.Format(imageDataFormat, condition.Thumbnail);

            base.Invoke("showConditionIcon", imageDataFormat);
        }

        public void Flash(bool isLoop = false)
        {
            // While a looping flash runs, further Flash calls are ignored until Refresh with
            // isFlashEnd true stops it. This includes the non-looping flash from a container
            // click.
            if (_isLoopFlashing)
            {
                return;
            }

            _isLoopFlashing = isLoop;
            base.Invoke("flash", new Color(0, 0, 255, 255), isLoop);

            // After 50 ms, Refresh(false) syncs knockout and stealth without ending a looping
            // flash.
            UserDataManager.AsyncContext.Delay(TimeSpan.FromMilliseconds(50)).ContinueWithOnDispatcher(p =>  
            {
                Refresh(false);
            });
        }

        public void Refresh(bool isFlashEnd = true)
        {
            // A default Refresh, such as one triggered by a condition change, ends any looping
            // flash.
            if (_isLoopFlashing && isFlashEnd)
            {
                _isLoopFlashing = false;
                base.Invoke("stopFlash");
            }

            if (_isKnockouted != Character.IsKnockedOut())
            {
                _isKnockouted = Character.IsKnockedOut();
                base.Invoke("setKnockoutState", _isKnockouted);
            }

            // Stealth is tracked only while the character is not knocked out. Entering stealth
            // shows the tutorial, but the stealth look is sent only when the character is in the
            // same party as the user or the user is master. Leaving stealth always sends false,
            // and _isStealthed is updated in both cases.
            if (Character.IsKnockedOut() == false && _isStealthed != Character.HasCondition(ConditionType.Stealth))
            {
                _isStealthed = Character.HasCondition(ConditionType.Stealth);
                if (_isStealthed)
                {
                    TutorialUtility.ShowTutorial(TutorialType.Stealth);

                    if (Character.IsSamePartyWith(UserDataManager.Character.Id) || UserDataManager.Character.CharacterBase.IsMaster())
                    {
                        base.Invoke("setStealthState", true);
                    }
                }
                else
                {
                    base.Invoke("setStealthState", false);
                }
            }
        }

        /// <summary>
        /// The room methods and the character-tag methods have empty bodies, so calling them has no
        /// effect in this view.
        /// </summary>
        public void ShowRoom(Room room)
        {
        }

        public void DeleteRoom()
        {
        }

        public void Jump(Location targetLocation)
        {
            // Passing 0 as the duration makes this a jump, unlike the timed "moveTo" in
            // BoardObject_Moving.
            base.Invoke("moveTo", targetLocation, 0);
        }

        public void Select()
        {
            this.Flash(false);
        }

        /// <summary>
        /// The icon is shown only when ThumbnailUri is non-empty, but ActionShowed and the
        /// target-line request are always raised. The action must also implement ITargetHolder
        /// because of the cast. Example: with an EffectInterval of 1000, the returned delay is 500
        /// ms, while the icon itself is hidden by the throttle timer.
        /// </summary>
        public Task ShowActionIcon(IActionData action)
        {

            if (string.IsNullOrEmpty(action.ThumbnailUri) == false)
            {
                string imageDataFormat = "url(\"{0}\")";
                imageDataFormat = string.Format(imageDataFormat, action.ThumbnailUri);
                base.Invoke("showIcon", imageDataFormat, false);
            }

            OnActionShowed(action);
            this.ShowTargetLine(((ITargetHolder)action).Location);

            _throttleTimerIcon.Start();

            var timeSpan = TimeSpan.FromMilliseconds(UserDataManager.ConfigData.EffectInterval / 2);
            return UserDataManager.AsyncContext.Delay(timeSpan);
        }

        /// <summary>
        /// Unlike ShowActionIcon, this only appends the icon: no event is raised, no timer is
        /// started and no delay is returned.
        /// </summary>
        public void AddActionIcon(IActionData action)
        {
            if (string.IsNullOrEmpty(action.ThumbnailUri) == false)
            {
                string imageDataFormat = "url(\"{0}\")";
                imageDataFormat = string.Format(imageDataFormat, action.ThumbnailUri);
                base.Invoke("addIcon", imageDataFormat);
            }
        }

        public Task ShowText(string text, Color color)
        {
            // This is integer division, so an EffectInterval of 1001 gives 500 ms. The same value
            // is used for the pop-up and for the returned delay.
            int time = UserDataManager.ConfigData.EffectInterval / 2;

            numberShowingView.Show(text, color.ToColorCode(), time);

            var timeSpan = TimeSpan.FromMilliseconds(time);
            return UserDataManager.AsyncContext.Delay(timeSpan);
        }

        /// <summary>
        /// Replaces the bound wills with the given sequence and shows divWill. The returned task is
        /// the continuation that collapses divWill again after half the EffectInterval.
        /// </summary>
        public Task ShowWills(IEnumerable<WillType> wills)
        {
            _viewModel.Wills.Clear();
            foreach (var will in wills)
            {
                _viewModel.Wills.Add(will);
            }

            divWill.Visibility = Visibility.Visible;

            var timeSpan = TimeSpan.FromMilliseconds(UserDataManager.ConfigData.EffectInterval / 2);
            return UserDataManager.AsyncContext.Delay(timeSpan).ContinueWithOnDispatcher(p => 
            {
                this.divWill.Visibility = Visibility.Collapsed;
            });
        }

        public void HideIcon()
        {
            base.Invoke("hideIcon");
            OnActionHided();
        }

        public void ShowTargetLine(Location location)
        {
            OnTargetLineShowRequested(location);
        }

        public void HideTargetLine(Location location)
        {
            this.OnTargetLineHideRequested(location);
        }

        public void Speak(ChatMessageType type)
        {
            // Only Chat, Party and Whisper fill in the file name. The icon is sent with true as
            // its second argument, where action icons pass false.
            string imageDataFormat = "url(\"Image/Board/{0}.png\")";

            if (type == ChatMessageType.Chat)
            {
                imageDataFormat = string.Format(imageDataFormat, "chat");
            }

            if (type == ChatMessageType.Party)
            {
                imageDataFormat = string.Format(imageDataFormat, "chatparty");
            }

            if (type == ChatMessageType.Whisper)
            {
                imageDataFormat = string.Format(imageDataFormat, "chatwis");
            }

            base.Invoke("showIcon", imageDataFormat, true);
        }

        public void ShowCharacterTag()
        {
        }

        public void HideCharacterTag()
        {
        }


        /// <summary>
        /// Looks up each element and the NumberShowingView child by id; the constructor calls it
        /// first, before any field is used.
        /// </summary>
        void InitializeComponent()
        {
            container = FindElement("container");
            boardObject = FindElement("boardObject");
            divInner = FindElement("divInner");
            divImage = FindElement("divImage");
            canvasBoardObjectInner = FindElement("canvasBoardObjectInner");
            actions = FindElement("actions");
            divIcon = FindElement("divIcon");
            divWill = FindElement("divWill");
            divName = FindElement("divName");
            divStealthIcon = FindElement("divStealthIcon");
            divConditionIcon = FindElement("divConditionIcon");
            numberShowingView = this.FindControl<NumberShowingView>("numberShowingView");
        }
    }
}
