/*
 * Basic-info tab of character creation: it finds its HTML elements, cycles the face thumbnail
 * through three default images, and uploads a user-chosen image. The next and previous buttons
 * move a local index within 0..2 with wraparound, copy it into the view model's ThumbnailIndex and
 * ask the view model to rebuild FaceImage. The upload path picks a file, uploads it under the
 * character's Id, and then stores the server path as FaceImage. Pressing Enter in the name box
 * only removes focus.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Service;

namespace QuestNotesClientHtml.View.Entrance.CreateCharacter
{
    public class CreateCharacterBasicView : HtmlControlBase
    {
        /// <summary>
        /// Thumbnail position kept in 0..2, starting at 0 like the view model's initial image.
        /// </summary>
        int _imageIndex = 0;

        /// <summary>
        /// Null unless the DataContext is a CreateCharacterViewModel; every handler below reads
        /// through it without a null check.
        /// </summary>
        public CreateCharacterViewModel ViewModel { get { return DataContext as CreateCharacterViewModel; } }

        TextBox inputName;
        RadioButton radioChoiceMan;
        RadioButton radioChoiceWoman;
        Select selectChoice1;
        HtmlElement buttonPrevious;
        Image thumbnail;
        HtmlElement buttonNext;
        HtmlElement buttonUploadImage;
        public CreateCharacterBasicView()
        {
            // Elements are looked up first so the fields are set before handlers are attached to
            // them.
            InitializeComponent();
            inputName.KeyUp += InputName_KeyUp;
            buttonNext.Clicked += buttonNext_Clicked;
            buttonPrevious.Clicked += buttonPrevious_Clicked;
            buttonUploadImage.Clicked += ButtonUploadImage_Clicked;
        }

        void ButtonUploadImage_Clicked(object sender, HtmlElementEventArgs e)
        {
            DependencyUtility.Current.SelectFile(ResourceType.Image).ContinueWith(p =>
                {
                    var fileStream = p.Result;
                    // A null stream means no file was picked, so no upload happens.
                    if (fileStream == null) { return; }
                    const string key = "thumb";
                    var client = new FileServiceClient();
                    var characterId = ViewModel.Character.Id;
                    client.Upload(key, fileStream, UploadType.Character, characterId).ContinueWith(p2 =>
                        {
                            // This continuation does not inspect p2, so the path is stored
                            // whenever the upload task ends.
                            var url = client.GetPath(UploadType.Character, characterId);
                            ViewModel.Character.CharacterBase.FaceImage = url;
                        });
                });
        }

        void InputName_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Enter is handled; blurring ends editing of the name.
            if (e.KeyCode == KeyCode.Enter)
            {
                inputName.Blur();
            }
        }

        public void buttonNext_Clicked(object sender, HtmlElementEventArgs e)
        {
            // buttonNext steps the index down, e.g. 0 -> -1 -> wraps to 2.
            _imageIndex--;
            if (_imageIndex == -1)
            {
                _imageIndex = 2;
            }
            var vm = ViewModel;
            // ThumbnailIndex must be set before SetCharacterImage, which reads it to pick the
            // image.
            vm.ThumbnailIndex = _imageIndex;
            vm.SetCharacterImage();

        }

        public void buttonPrevious_Clicked(object sender, HtmlElementEventArgs e)
        {
            // buttonPrevious steps the index up, e.g. 2 -> 3 -> wraps to 0.
            _imageIndex++;
            if (_imageIndex == 3)
            {
                _imageIndex = 0;
            }
            var vm = ViewModel;
            vm.ThumbnailIndex = _imageIndex;
            vm.SetCharacterImage();

        }

        void InitializeComponent()
        {
            inputName = FindElement<TextBox>("inputName");
            radioChoiceMan = FindElement<RadioButton>("radioChoiceMan");
            radioChoiceWoman = FindElement<RadioButton>("radioChoiceWoman");
            selectChoice1 = FindElement<Select>("selectChoice1");
            buttonPrevious = FindElement("buttonPrevious");
            thumbnail = FindElement<Image>("thumbnail");
            buttonNext = FindElement("buttonNext");
            buttonUploadImage = FindElement("buttonUploadImage");
        }
    }
}
