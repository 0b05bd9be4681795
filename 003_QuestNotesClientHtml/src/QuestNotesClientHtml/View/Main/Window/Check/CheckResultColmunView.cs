/*
 * Renders one column of a check result. CheckData is handed to the page-side "setDice" function
 * once the control has loaded. The name, thumbnail and result text come from a
 * CheckResultColumnData that the caller assigns as DataContext.
 */
using System;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Interface;

namespace QuestNotesClientHtml.View.Main.Window.Check
{
	/// <summary>
	/// define CheckResultColmunView
	/// </summary>
	public class CheckResultColmunView : PhoneGapSharpCore.Document.HtmlControlBase
	{

        #region declaration

        HtmlElement container;
        HtmlElement thumbnail;
        HtmlElement name;
        HtmlElement divDice;

        #endregion

        #region プロパティ

        public IDicesData CheckData { get; set; }

        #endregion // end region on プロパティ

        #region コンストラクタ

        public CheckResultColmunView ()
		{
			InitializeComponent();
			CascadeDataContextEnabled = false;

            Loaded += CheckResultColmunView_Loaded;
		}

        void CheckResultColmunView_Loaded (object sender, EventArgs e)
        {
            // CheckData must be assigned before Loaded fires. It is passed as-is to the script
            // function named setDice.
            Invoke("setDice", CheckData);
        }

        #endregion // end region on コンストラクタ

        void InitializeComponent()
        {
            container = FindElement("container");
            thumbnail = FindElement("thumbnail");
            name = FindElement("name");
            divDice = FindElement("divDice");
        }
	}
}
