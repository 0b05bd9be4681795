/*
 * Shows the current character's traits: six status rows whose sliders are display-only, editable
 * message and description labels, and buttons to change the icon, upload an image, toggle quick
 * registration and open the license window. The constructor finds the markup elements, adds the
 * status rows and labels, then attaches the handlers. The Loaded handler disables the sliders
 * again and copies IsSharable into the toggle. An image upload goes through three steps: pick a
 * file, upload it with FileServiceClient, then write the resulting path back to
 * UserDataManager.Character. All state read or changed here belongs to that shared character.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Common;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesCommon;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using System;
using System.Collections.Generic;

namespace QuestNotesClientHtml.View.Main.Panel.CharacterPanel
{
    public class CharacterCharacteristicView : HtmlControlBase
    {
        HtmlElement container;
        HtmlElement containerImage;
        HtmlElement buttonUploadIcon;
        HtmlElement buttonUploadImage;
        HtmlElement containerMessage;
        ToggleSwitch selectQuick;
        HtmlElement buttonLicense;

        /// <summary>
        /// ステータス値表示用のコントロール
        /// </summary>
        List<PersonalityView> _controls = new List<PersonalityView>();

        /// <summary>
        /// コンストラクター
        /// </summary>
        public CharacterCharacteristicView()
        {
            // InitializeComponent must run first, because containerMessage and the button and
            // toggle fields are used further down in this constructor.
            InitializeComponent();
            // The six status rows are added to the view in the order of this list.
            _controls.Add(new PersonalityView { StatusType = Statuses.Personality });
            _controls.Add(new PersonalityView { StatusType = Statuses.Courtesy });
            _controls.Add(new PersonalityView { StatusType = Statuses.Sensibility });
            _controls.Add(new PersonalityView { StatusType = Statuses.Seriously });
            _controls.Add(new PersonalityView { StatusType = Statuses.Devotedly });
            _controls.Add(new PersonalityView { StatusType = Statuses.Movement });
            foreach (var control in _controls)
            {
                // The sliders are disabled here and again in the Loaded handler, so the rows only
                // display values and never edit them.
                control.Slider.IsEnabled = false;
                control.SetSliderWidth(190);
                Add(control);
            }
            // メッセージ
            var editableLabelViewMessage = new EditableLabelView();
            editableLabelViewMessage.Label = "メッセージ:";
            editableLabelViewMessage.Source = "$CharacterBase.Message";
            // Both labels go into containerMessage, the message first and the description after
            // it.
            Add(editableLabelViewMessage, containerMessage);

            // 説明
            var editableLabelViewDescription = new EditableLabelView();
            editableLabelViewDescription.Label = "紹介文:";
            editableLabelViewDescription.Source = "$CharacterBase.Description";
            Add(editableLabelViewDescription, containerMessage);

            // アイコン変更
            buttonUploadIcon.Clicked += ButtonUploadIcon_Clicked;
            // 画像変更
            buttonUploadImage.Clicked += ButtonUploadImage_Clicked;
            // クイック登録
            selectQuick.Checked += SelectQuick_Checked;

            // ライセンス
            buttonLicense.Clicked += ButtonLicense_Clicked;
            // The toggle is not set here; the Loaded handler sets it from the stored sharable
            // flag.
            Loaded += CharacterCharacteristicView_Loaded;
        }

   


        /// <summary>
        /// ライセンスウィンドウを表示
        /// </summary>
        void ButtonLicense_Clicked(object sender, HtmlElementEventArgs e)
        {
            var view = new WindowView<LicenseWindowView>();
            view.Show();
        }

        /// <summary>
        /// 画像変更
        /// </summary>
        void ButtonUploadImage_Clicked(object sender, HtmlElementEventArgs e)
        {
            // The image button passes UploadType.Image, which leads UploadImage to store the path
            // in CharacterBase.Image and reopen the detail view.
            UploadImage(UploadType.Image);
        }


        /// <summary>
        /// 画像をアップロードする。
        /// </summary>
        private static void UploadImage(UploadType type)
        {
            // 画像をアップロード
            DependencyUtility.Current.SelectFile(ResourceType.Image).
                 ContinueWithOnDispatcher(p =>
                 {
                     // A null task or a null result means the file picker was cancelled, so
                     // nothing is uploaded.
                     if (p == null || p.Result == null)
                     {
                         // キャンセル時
                         return;

                     }
                     // The same client instance is used later to build the stored path with
                     // GetPath for the same type and character Id.
                     var client = new FileServiceClient();

                     client.Upload(UserDataManager.Character.Id, p.Result, type, UserDataManager.Character.Id, null).
                     ContinueWith(p2 =>
                     {
                         // If the upload fails, a modal notice is shown and the method returns
                         // without changing the character.
                         if (p2.Exception != null)
                         {
                             var message = "アップロードに失敗しました。";
                             DependencyUtility.Current.ShowModalNotifyTaskAsync(message);
                             return;
                         }
                         // アップロード成功
                         var src = client.GetPath(type, UserDataManager.Character.Id);
                         // An Image upload sets CharacterBase.Image and reopens the detail view;
                         // any other type goes to UpdateFaceImage instead.
                         if (type == UploadType.Image)
                         {
                             UserDataManager.Character.CharacterBase.Image = src;
                             DetailView.Show(UserDataManager.Character);
                         }
                         else
                         {
                             UserDataManager.Character.UpdateFaceImage(src);
                         }
                         // UpdateImage runs after the path has been stored, whichever type was
                         // uploaded.
                         UserDataManager.Character.CharacterBase.UpdateImage(type);
                         // When no license data is recorded, the license window opens right after
                         // a successful upload. It is the same window the license button shows.
                         if (UserDataManager.Character.CharacterBase.PlayerCharacter.LicenseData == null)
                         {
                             // ライセンスの入力がされていないので提示させる
                             var view = new WindowView<LicenseWindowView>();
                             view.Show();
                         }
                     });
                 });

        }

        /// <summary>
        /// アイコン変更
        /// </summary>
        void ButtonUploadIcon_Clicked(object sender, HtmlElementEventArgs e)
        {
            var selector = new IconSelectorView(false);
            selector.Selected += (s, e2) =>
            {
                // Picking an icon only calls UpdateTempFaceImage with the chosen value; no file is
                // uploaded on this path.
                UserDataManager.Character.UpdateTempFaceImage(e2.Value);
            };
            selector.ShowAtCursorLocation();
        }

        /// <summary>
        /// Runs when the view loads. It disables the sliders again, as the existing comment
        /// requires, and sets the quick-register toggle from CharacterBase.IsSharable.
        /// </summary>
        void CharacterCharacteristicView_Loaded(object sender, EventArgs e)
        {
            // sliderのdisableはonloadで書かないとダメみたい
            foreach (var control in _controls)
            {
                control.Slider.IsEnabled = false;
            }
            // クイック登録チェックボックス
           selectQuick.IsChecked = UserDataManager.Character.CharacterBase.IsSharable;
        }

        /// <summary>
        /// クイック登録
        /// </summary>
        void SelectQuick_Checked(object sender, HtmlElementEventArgs e)
        {
            // Sends the toggle's current checked state to UpdateSharable whenever the Checked
            // event fires.
            UserDataManager.Character.CharacterBase.UpdateSharable(this.selectQuick.IsChecked);
        }

        /// <summary>
        /// Fills each field from the markup element that has the matching id; the constructor
        /// depends on these fields.
        /// </summary>
        void InitializeComponent()
        {
            container = FindElement("container");
            containerImage = FindElement("containerImage");
            buttonUploadIcon = FindElement("buttonUploadIcon");
            buttonUploadImage = FindElement("buttonUploadImage");
            containerMessage = FindElement("containerMessage");
            selectQuick = FindElement<ToggleSwitch>("selectQuick");
            buttonLicense = FindElement("buttonLicense");
        }

    }
}
