/*
 * A single popup listing the visible characters at one board location. Show fills it with
 * character tags and a coordinate label and focuses it. Clicking the location either answers a
 * pending target request or moves the user's character there. The popup closes on lost focus, on a
 * location click or on a tag click.
 */
using System;

namespace QuestNotesClientHtml.View.Main
{
    using System.Linq;
    using PhoneGapSharpCore.Document;
    using QuestNotesClientHtml.Extend;
    using QuestNotesClientHtml.View.Main.CharacterTag;
    using QuestNotesCommon.Manager;
    using QuestNotesCommon.Model.Entity;
    using QuestNotesCommon.Model.Board;

    /// <summary>キャラクター選択用のポップアップ表示</summary>
    public class PopupCharacterTagView : HtmlControlBase
    {
        Location _location;


        /// <summary>
        /// Holds the most recently constructed popup, so a second instance replaces the first.
        /// </summary>
        static PopupCharacterTagView _instance;
        public static PopupCharacterTagView Instance
        {
            get
            {
                return _instance;
            }
        }

        HtmlElement divBase;
        HtmlElement background;
        HtmlElement container;
        HtmlElement divLocation;
        HtmlElement pin;
        HtmlElement divLocationText;

        /// <summary>キャラクター選択用のポップアップ表示</summary>
        public PopupCharacterTagView()
        {
            InitializeComponent();

            _instance = this;

            this.Visibility = Visibility.Collapsed;

            divLocation.Clicked += divLocation_Clicked;

            LostFocus += PopupCharacterTagView_LostFocus;
        }

        void InitializeComponent()
        {
            divBase = FindElement("divBase");
            background = FindElement("background");
            container = FindElement("container");
            divLocation = FindElement("divLocation");
            pin = FindElement("pin");
            divLocationText = FindElement("divLocationText");
        }

        void PopupCharacterTagView_LostFocus(object sender, EventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }

        void divLocation_Clicked(object sender, HtmlElementEventArgs e)
        {
            // A pending target request takes priority over movement. Movement happens only when
            // the root view's board is actually enabled, and in every case the popup closes.
            if (UserDataManager.ActionManager.TargetRequest.Request != null)
            {
                // ターゲット要求中
                UserDataManager.ActionManager.TargetRequest.SelectTarget(null, this._location);
            }
            else if (QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().IsActualEnabled)
            {
                // 移動処理
                UserDataManager.Character.Board.Select(_location);

            }
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>指定した位置の、キャラクターを表示する</summary>
        /// <param name="location">キャラクターの位置</param>
        public void Show(Location location)
        {
            this._location = location;
            // Removes the tags of the previous location before adding new ones.
            this.Clear();
            // Only attending characters at exactly this location whose board object is visible get
            // a tag.
            foreach (var character in UserDataManager.Scene.GetAttendCharacters(true, true).Where(p => p.Location == location).Where(p=>p.BoardObject.IsVisible))
            {
                var tagView = new CharacterTagView();
                
                tagView.DataContext = character;

                // クリックした時に無効にならないようにイベントハンドラを追加しておく
                tagView.Clicked += Control_Clicked;
                this.Add(tagView);
            }
            // Shows the coordinates as "X,Y", so location (3, 5) shows "3,5".
            this.divLocationText.Text = string.Format("{0},{1}", location.X, location.Y);
            this.Invoke("updateLocation");


            this.Visibility = Visibility.Visible;
            // Focus is requested after a delay of 400, so that losing focus afterwards closes the
            // popup through PopupCharacterTagView_LostFocus.
            this.DelayedFocus(400);
        }

        void Control_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }
    }
}
