/*
 * A board control that mirrors game state onto a script-side board by calling script functions
 * through Invoke, and turns the script's tile clicks back into C# events. SetBoard applies tile
 * colours and tags from a board and the scene, then follows later tag additions through the
 * board's Tip collection. The script calls Tip_Clicked, Tip_Dblclicked or Tip_Holded. Each stores
 * SelectedLocation and raises its event on the task context, and the handlers attached at Loaded
 * read that location. Depending on game state, those handlers answer a pending target request,
 * show the tag popup, queue a move action or select the tile. Character chips are child controls
 * kept in a list, and their events draw and hide target lines.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using QuestNotesClientHtml.Utility;
using QuestNotesClientHtml.View.Main.Panel.TacticsPanel;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Utility;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.View;
using QuestNotesCommon.Utility.DefaultFactory;
using QuestNotesCommon.View;
using QuestNotesCommon.ViewModel.Board;

namespace QuestNotesClientHtml.View.Main.Board
{
    /// <summary>
    /// ボードを表すコントロール。
    /// </summary>
    public class BoardView : HtmlControlBase, IBoardView
    {
        /// <summary>
        /// Created in the constructor. Its ChangedTipColorByRange event is forwarded to
        /// ChangeAreaColor, so range colouring reaches the script through the view model.
        /// </summary>
        BoardViewModel _viewModel;
        /// <summary>
        /// Holds the character chips added by ShowObject(Character), so that ClearBoardObject can
        /// remove them all.
        /// </summary>
        List<BoardObjectView> _boardObjectList;
        public BoardViewModel ViewModel
        {
            get { return _viewModel; }
        }

        /// <summary>
        /// These references are filled by InitializeComponent from element ids. In the code here,
        /// container is resized, divCharacter hosts the character chips and targetLineView draws
        /// the action lines.
        /// </summary>
        HtmlElement container;
        HtmlElement divPerspective;
        HtmlElement divScalable;
        HtmlElement divMovable;
        HtmlElement divRotatable;
        HtmlElement divBoard;
        HtmlElement divCharacter;
        TargetLineView targetLineView;
        PopupCharacterTagView popupCharacterView;

        public bool IsVisible
        {
            get { return this.Visibility == Visibility.Visible; }
            set { this.Visibility = value.ToVisible(); }
        }

        public void LoadTips()
        {
            // Existing chips are removed first. The board is then rebuilt from the stored tip
            // data, and each new Tip copies only its Location.
            this.ClearBoardObject();
            var tipDataList = UserDataManager.BoardData.TipDataList;
            this.SetBoardView(tipDataList.Select(p => new Tip { Location = p.Location }));
        }

        /// <summary>
        /// <see cref="BoardView"/> の新しいインスタンスを初期化します。
        /// </summary>
        public BoardView()
        {
            InitializeComponent();

            this._viewModel = new BoardViewModel();
            this._viewModel.ChangedTipColorByRange += _viewModel_ChangedTipColorByRange;
            this.Loaded += BoardView_Loaded;
            // The container takes the screen height minus 60, so a 720-high screen gives 660.
            this.container.Height = Screen.Height - 60d;
            this._boardObjectList = new List<BoardObjectView>();
        }

        /// <summary>
        /// ボードを設定します。
        /// </summary>
        /// <param name="board"></param>
        public void SetBoard(QuestNotesCommon.Model.Entity.Board board)
        {
            // ボード上のオブジェクトの色を反映する。
            foreach (var tipObject in board.TipObjects)
            {
                // Colours are applied before tags. A tag marked IsDelete removes the tile instead
                // of adding it.
                this.AddTipObject(tipObject);
            }

            // タグ情報を反映する。
            var scene = UserDataManager.Scene;
            foreach (var tip in scene.GetTips())
            {
                if (tip.IsDelete)
                {
                    this.RemoveTip(tip.Location);
                    continue;
                }

                this.AddTip(tip);
            }

            // Subscribing after the initial pass means only tags added from now on go through
            // Tip_CollectionChanged.
            board.Tip.CollectionChanged += Tip_CollectionChanged;
        }

        private void Tip_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added items are processed, so removals and resets without NewItems are ignored.
            // A deletion arrives as an added Tip whose IsDelete is set.
            if (e.NewItems == null)
            {
                return;
            }

            foreach (Tip tip in e.NewItems)
            {
                if (tip.IsDelete)
                {
                    this.RemoveTip(tip.Location);
                    continue;
                }

                this.AddTip(tip);
            }
        }

        private void _viewModel_ChangedTipColorByRange(object sender, ChangeTipEventArgs e)
        {
            this.ChangeAreaColor(e.TipColorRange, e.IsDeleted);
        }

        /// <summary>
        /// 選択されたタグの座標を取得または設定します。
        /// </summary>
        public Location SelectedLocation { get; set; }

        void BoardView_Loaded(object sender, EventArgs e)
        {
            // Handlers are attached at Loaded. Before that, the On… methods find no subscribers
            // and do nothing.
            this.TipDoubleClicked += BoardView_TipDoubleClicked;
            this.TipClicked += BoardView_TipClicked;
        }

        void BoardView_TipClicked(object sender, EventArgs e)
        {
            // A pending request action first recolours tiles by its effect at the clicked
            // location, whatever happens next.
            var action = UserDataManager.ActionManager.TargetRequest.RequestAction;
            if (action != null)
            {
                UserDataManager.MainView.BoardView.ViewModel.ChangeTipColorByEffect(this.SelectedLocation, action);
            }

            var targetsInLocation = UserDataManager.Scene.GetAttendCharacters(true, true)
                .Where(p => p.Location == this.SelectedLocation)
                .Where(p => p.BoardObject.IsVisible);

            // If a visible attending character stands on the tile, the tag popup is shown and the
            // handler stops. The hint is logged only outside an active scene or while a target
            // request is pending.
            if (targetsInLocation.Any())
            {
                if (!UserDataManager.IsActiveScene || UserDataManager.ActionManager.TargetRequest.Request != null)
                {
                    UserDataManager.MainView.LogView.AddMessage("複数の対象があるので、表示されているタグから選択してください。");
                }

                PopupCharacterTagView.Instance.Show(this.SelectedLocation);
                return;
            }

            // With no character on the tile, a pending target request is answered with the
            // location alone and a null target id.
            if (UserDataManager.ActionManager.TargetRequest.Request != null)
            {
                UserDataManager.ActionManager.TargetRequest.SelectTarget(
                    targetId: null,
                    point: this.SelectedLocation);
                return;
            }

            // Otherwise the tile is selected for the player's character only while the layout root
            // is actually enabled.
            var layoutRootView = QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView();
            if (layoutRootView.IsActualEnabled)
            {
                UserDataManager.Character.Board.Select(this.SelectedLocation);
            }
        }

        void BoardView_TipDoubleClicked(object sender, EventArgs e)
        {
            // In an active scene, a double click only queues a move, and only in Tactics mode. It
            // never falls through to tile selection.
            if (UserDataManager.IsActiveScene)
            {
                if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Tactics)
                {
                    this.AddMoveAction(this.SelectedLocation);
                }

                return;
            }

            var layoutRootView = QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView();
            if (layoutRootView.IsActualEnabled)
            {
                UserDataManager.Character.Board.Select(this.SelectedLocation);
            }
        }

        void AddMoveAction(Location location)
        {
            // The move is built for the character of the front tactics view model. The bound
            // AddAction delegate keeps that view model even if the front one changes later.
            var viewModel = QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().GetFrontTacticsViewModel();
            Action<ActionDataBase> addAction = viewModel.AddAction;
            ActionData action = DefaultActionFactory.CreateActionData(ActionType.Move, viewModel.Character);
            // 移動対象を選択されたら、行動追加に戻る。
            action.TargetSelected += (s, e2) =>
            {
                addAction(action);
            };
            action.SelectTarget(null, location);
        }

        /// <summary>
        /// ボードに配置した GameObject を全て削除する。
        /// </summary>
        public void ClearBoardObject()
        {
            // ToList takes a snapshot because the loop removes from the same list. Enumerating the
            // list directly while removing would throw InvalidOperationException.
            foreach (var boardChip in this._boardObjectList.ToList())
            {
                this.Remove(boardChip);
                this._boardObjectList.Remove(boardChip);
            }
        }

        /// <summary>
        /// 指定した座標が表示範囲の中央になるようボードをスクロールする。
        /// </summary>
        public void FocusLocation(Location location)
        {
            // The script function receives the location as separate X and Y numbers.
            this.Invoke("focusLocation", location.X, location.Y);
        }

        /// <summary>
        /// マスの初期化
        /// </summary>
        public void SetBoardView(IEnumerable<Tip> tips)
        {
            // The whole tip sequence is passed in one call to the script's initBoard.
            this.Invoke("initBoard", tips);
        }

        public void AddTip(Tip tip)
        {
            this.Invoke("addTip", tip.Location.X, tip.Location.Y);
        }

        public void RemoveTip(Location location)
        {
            this.Invoke("removeTip", location.X, location.Y);
        }

        public void AddTipObject(TipObject tipObject)
        {
            // A tip object with no colour code adds nothing to the board.
            if (string.IsNullOrEmpty(tipObject.Color))
            {
                return;
            }

            var color = Color.FromColorCode(tipObject.Color);
            if (color == Color.Transparent)
            {
                // RGBATransparent は HTML5 の <canvas> では透明にならないので除外する。
                return;
            }

            // The colour becomes a CSS rgba string that changeColor receives along with the tile
            // coordinates.
            var fillStyle = ColorUtility.ToCssRgba(color);
            this.Invoke("changeColor", tipObject.Location.X, tipObject.Location.Y, fillStyle);
        }

        public void RemoveTipObject(Location location)
        {
            // Uses the same changeColor script function as AddTipObject for the tile at location.
            this.Invoke("changeColor", location.X, location.Y, "");
        }

        /// <summary>
        /// Same party gives blue, a different side gives red, and anything else gives green. Alpha
        /// is always 127, so (255, 0, 0, 127) is a half-transparent red.
        /// </summary>
        private Color GetTargetLineColor(Character character)
        {
            if (character.IsSamePartyWith(UserDataManager.Character.Id))
            {
                return new Color(0, 0, 255, 127);
            }

            if (!character.IsSameSideWith(UserDataManager.Character))
            {
                return new Color(255, 0, 0, 127);
            }

            return new Color(0, 136, 0, 127);
        }

        /// <summary>
        /// ボードに要素を表示する。
        /// </summary>
        /// <param name="boardObject"></param>
        public void ShowObject(BoardObject boardObject)
        {
            // The two checks are independent, not else-if. An object whose detail is a Character
            // and which is also a TipObject is handled both ways.
            var character = boardObject.DetailData as Character;
            if (character != null)
            {
                this.ShowObject(character);
            }
            var tipObject = boardObject as TipObject;
            if (tipObject != null)
            {
                this.AddTipObject(tipObject);
            }
        }

        public void DeleteObject(BoardObject boardObject)
        {
            var character = boardObject.DetailData as Character;
            if (character != null)
            {
                // Character chips are removed by id.
                this.DeleteObject(character.Id);
            }
            var tipObject = boardObject as TipObject;
            if (tipObject != null)
            {
                this.RemoveTipObject(tipObject.Location);
            }
        }

        void ShowTargetLine(Character from, Location targetLocation)
        {
            // A line is drawn only for a real target, a visible character and a target off its own
            // tile. Otherwise nothing is drawn and any existing line is left as it is.
            if (targetLocation != Location.NoLocation && from.BoardObject.IsVisible && from.Location != targetLocation)
            {
                this.targetLineView.Show(from.Id, from.Location, targetLocation, this.GetTargetLineColor(from));
            }
        }

        /// <summary>
        /// ボードにキャラクタを表示する。
        /// </summary>
        /// <param name="character"></param>
        public void ShowObject(Character character)
        {
            // Lines are keyed by character id, so each chip controls a single line. Showing an
            // action draws to the action's location, and hide requests remove the line by id.
            var boardChip = new BoardObjectView(character);
            boardChip.ActionShowed += (s, e) =>
            {
                var action = e.Value;
                this.ShowTargetLine(character, action.Location);
            };
            boardChip.ActionHided += (s, e) =>
            {
                this.targetLineView.Hide(character.Id);
            };
            boardChip.TargetLineShowRequested += (s, e) =>
            {
                this.ShowTargetLine(character, e.Value);
            };
            boardChip.TargetLineHideRequested += (s, e) =>
            {
                this.targetLineView.Hide(character.Id);
            };
            // The chip is placed in divCharacter and recorded in the list for ClearBoardObject.
            this.Add(boardChip, this.divCharacter);
            this._boardObjectList.Add(boardChip);
        }

        public void DeleteObject(string characterId)
        {
            // The first chip among Controls with a matching id is removed. If none matches,
            // nothing happens.
            BoardObjectView boardObjectView = this.Controls.OfType<BoardObjectView>()
                .Where(p => p.Character.Id == characterId).FirstOrDefault();
            if (boardObjectView != null)
            {
                this.Remove(boardObjectView);
            }
        }

        /// <summary>
        /// <see cref="Location"/> 型の引数を持つスクリプト呼び出し可能なメソッド。
        /// </summary>
        /// <param name="value"></param>
        [ScriptCallable(typeof(ScriptCaller<BoardView, Location>))]
        public void Tip_Clicked(Location value)
        {
            // The location is stored before the event is scheduled, so handlers read the tile that
            // was clicked.
            this.SelectedLocation = value;
            // RunOnContext raises the event on the task context instead of inside the script
            // callback.
            TaskContext.RunOnContext(() =>
            {
                this.OnTipClicked(new EventArgs());
            });
        }

        /// <summary>
        /// <see cref="Location"/> 型の引数を持つスクリプト呼び出し可能なメソッド。
        /// </summary>
        /// <param name="value"></param>
        [ScriptCallable(typeof(ScriptCaller<BoardView, Location>))]
        public void Tip_Dblclicked(Location value)
        {
            // As with a single click, the location is stored first and the event is raised on the
            // task context.
            this.SelectedLocation = value;
            TaskContext.RunOnContext(() =>
            {
                this.OnTipDblclicked(new EventArgs());
            });
        }

        /// <summary>
        /// <see cref="Location"/> 型の引数を持つスクリプト呼び出し可能なメソッド。
        /// </summary>
        /// <param name="value"></param>
        [ScriptCallable(typeof(ScriptCaller<BoardView, Location>))]
        public void Tip_Holded(Location value)
        {
            // The same pattern applies to a long press. TipHolded fires only if something
            // subscribes to it.
            this.SelectedLocation = value;
            TaskContext.RunOnContext(() =>
            {
                this.OnTipHolded(new EventArgs());
            });
        }

        /// <summary>
        /// ボード上のタグがクリックされた時に発生。
        /// </summary>
        public event EventHandler TipClicked;
        /// <summary>
        /// <see cref="TipClicked"/> を発生させます。
        /// </summary>
        /// <param name="e"><see cref="TipClicked"/> のイベントデータ。</param>
        protected virtual void OnTipClicked(EventArgs e)
        {
            if(this.TipClicked != null)
            {
                this.TipClicked(this, e);
            }
        }

        /// <summary>
        /// ボード上のタグがダブルクリックされた時に発生。
        /// </summary>
        public event EventHandler TipDoubleClicked;
        /// <summary>
        /// <see cref="TipDoubleClicked"/> を発生させます。
        /// </summary>
        /// <param name="e"><see cref="TipDoubleClicked"/> のイベントデータ。</param>
        protected virtual void OnTipDblclicked(EventArgs e)
        {
            if (this.TipDoubleClicked != null)
            {
                this.TipDoubleClicked(this, e);
            }
        }

        /// <summary>
        /// ボード上のタグが長押しされた時に発生。
        /// </summary>
        public event EventHandler TipHolded;
        /// <summary>
        /// <see cref="TipHolded"/> を発生させます。
        /// </summary>
        /// <param name="e"><see cref="TipHolded"/> のイベントデータ。</param>
        protected virtual void OnTipHolded(EventArgs e)
        {
            if (this.TipHolded != null)
            {
                this.TipHolded(this, e);
            }
        }

        /// <summary>
        /// マスの色をクリアします。
        /// </summary>
        public void ClearTipColor()
        {
            // The view model's state is cleared before the script clears its area colours.
            this.ViewModel.Clear();
            this.Invoke("clearAreaColor");
        }

        /// <summary>
        /// <see cref="TipColorRange"/> に適用する範囲を変更する。
        /// </summary>
        /// <param name="range"></param>
        /// <param name="isDeleted"></param>
        public void ChangeAreaColor(TipColorRange range, bool isDeleted)
        {
            // The range's Location and Range values and the deletion flag go to the script
            // function unchanged.
            this.Invoke("changeAreaColor", range.Location, range.Range, isDeleted);
        }

        /// <summary>
        /// コントロールのコンポーネントを初期化します。
        /// </summary>
        /// <remarks>
        /// このメソッドの内容は変更しないでください。
        /// </remarks>
        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.divPerspective = this.FindElement("divPerspective");
            this.divScalable = this.FindElement("divScalable");
            this.divMovable = this.FindElement("divMovable");
            this.divRotatable = this.FindElement("divRotatable");
            this.divBoard = this.FindElement("divBoard");
            this.divCharacter = this.FindElement("divCharacter");
            this.targetLineView = this.FindControl<TargetLineView>("targetLineView");
            this.popupCharacterView = this.FindControl<PopupCharacterTagView>("popupCharacterView");
        }
    }
}
