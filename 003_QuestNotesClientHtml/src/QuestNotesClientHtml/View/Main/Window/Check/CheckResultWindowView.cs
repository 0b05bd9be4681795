/*
 * Lists the check result for every participant, adding one CheckResultColmunView per entry in the
 * consumer's ordered result list. Each column gets the raw result for its dice script and a
 * CheckResultColumnData for its labels. Success is judged against the consumer's
 * ReplacedTargetValue, with critical and fumble overriding the plain comparison.
 * CheckCommandConsumer must be set before Loading.
 */
using System;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.View.Main.Window.Check
{
    /// <summary>
    /// define CheckResultWindowView
    /// </summary>
    public class CheckResultWindowView : WindowViewBase
    {
        #region declaration

        HtmlElement container;
        HtmlElement buttonOK;

        #endregion

        #region プロパティ

        public QuestNotesCommon.Command.CheckCommandConsumerBase CheckCommandConsumer { get; set; }

        #endregion // end region on プロパティ

        #region コンストラクタ

        public CheckResultWindowView()
        {
            InitializeComponent();

            Loading += CheckResultWindowView_Loading;

            buttonOK.Clicked += buttonOK_Clicked;
        }

        void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            Window.Close();
        }

        void CheckResultWindowView_Loading(object sender, EventArgs e)
        {
            // Columns are added in the order that GetOrderedResultList returns.
            var orderedList = CheckCommandConsumer.GetOrderedResultList();
            // progressively draw layouts
            foreach (var item in orderedList)
            {
                // Each column needs two inputs: CheckData feeds its setDice call, and the
                // DataContext supplies name, thumbnail and text.
                var checkResultColmunView = new CheckResultColmunView()
                {
                    CheckData = item
                };
                var data = CreateCheckResultColumnData(item);
                checkResultColmunView.DataContext = data;

                Add(checkResultColmunView);
            }

        }

        CheckResultColumnData CreateCheckResultColumnData(QuestNotesCommon.Command.Check.CheckResult item)
        {
            // The lookup result is read directly, so every CharacterId in the results must exist
            // in CharacterContainer.
            var character = DataContainerManager.CharacterContainer.Get( item.CharacterId);

            var data = new CheckResultColumnData()
            {
                Name = character.Name,
                Thumbnail = character.ActualFaceImage
            };
            // Example with a target of 10: a critical with hit 3 succeeds, a fumble with hit 12
            // fails, a normal hit of 10 succeeds and a normal hit of 9 fails.
            if (
                item.HitResult == HitResult.Critical
                || 
                (item.HitResult != HitResult.Fumble && item.HitValue >= CheckCommandConsumer.ReplacedTargetValue)
            )
            {
                data.IsSuccess = true;

                var number = item.HitValue.ToString();
                if (item.HitResult == HitResult.Critical)
                {
                    // For a critical the label replaces the number, so the text reads 成功!(クリティカル).
                    number = "クリティカル";
                }

                
                // A normal success with hit 12 produces 成功!(12).
                data.Text = string.Format("成功!({0})", number);
            }
            else
            {
                data.IsSuccess = false;

                var number = item.HitValue.ToString();
                // Every fumble reaches this branch because the condition above excludes it. It is
                // labelled ファンブル instead of its number.
                if (item.HitResult == HitResult.Fumble)
                {
                    number = "ファンブル";
                }

                data.Text = string.Format("失敗・・({0})", number);
            }
            

            return data;
        }

        public override double WindowWidth
        {
            get
            {
                return 500;
            }
        }

        #endregion // end region on コンストラクタ

        void InitializeComponent()
        {
            container = FindElement("container");
            buttonOK = FindElement("buttonOK");
        }
    }
}
