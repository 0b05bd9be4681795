/*
 * Hosts an editor manager in a window for picking and editing a trigger. While loading, it offers
 * either the given Trigger as the sole candidate or the list for EditableTimingType. OK commits
 * the editor, raises Edited with the result and closes the window; Cancel closes without raising
 * anything.
 */
using System;
using QuestNotesClientHtml.View.Main.Window;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Extend;
using QuestNotesCommon;
using QuestNotesClientHtml.Manager;

namespace QuestNotesClientHtml.View.Main.Editor.Trigger
{
	public class TriggerEdtiWindowView : WindowViewBase
	{
		HtmlElement container;
		EditorManagerView editorManagerView;
		Button buttonCancel;
		Button buttonOk;

		public event EventHandler<EventArgs<TriggerBase>> Edited;
		protected virtual void OnEdited()
		{
			if (Edited != null)
			{
				// GetEditResult, and with it Commit, runs only when a handler is attached.
				Edited(this ,new EventArgs<TriggerBase>(GetEditResult()));
			}
		}

		public EditableTimingType EditableTimingType { get; set; }
		public TriggerBase Trigger { get; set; }

		public TriggerEdtiWindowView()
		{
			InitializeComponent();

			Loading += TriggerEdtiWindowView_Loading;
			buttonCancel.Clicked += ButtonCancel_Clicked;
			buttonOk.Clicked += ButtonOk_Clicked;

			editorManagerView.EditorChanged += EditorManagerView_EditorChanged;
		}

		void EditorManagerView_EditorChanged(object sender, System.EventArgs e)
		{
			// The window's top position is adjusted each time the editor changes.
			this.Window.AdjustTop();
		}

		void ButtonOk_Clicked(object sender, HtmlElementEventArgs e)
		{
			OnEdited();

			this.Window.Close();
		}

		void ButtonCancel_Clicked(object sender, HtmlElementEventArgs e)
		{
			this.Window.Close();
		}

		void TriggerEdtiWindowView_Loading(object sender, System.EventArgs e)
		{
			// Trigger and EditableTimingType must be set before Loading. A non-null Trigger takes
			// precedence, and EditableTimingType is then ignored.
			if (Trigger!=null)
			{
				editorManagerView.SetCandidate(new TriggerBase[] { Trigger });
			}
			else
			{
				editorManagerView.SetCandidate(EditableUtility.GetTriggerList(EditableTimingType));
			}
		}


		public TriggerBase GetEditResult()
		{
			editorManagerView.Commit();

			// If the edited data is not a TriggerBase, the result is null.
			return editorManagerView.EditableData as TriggerBase;
		}

		public override double WindowWidth
		{
			get
			{
				// The window width is fixed at 700.
				return 700.0;
			}
		}

		private void InitializeComponent()
		{
			this.container = base.FindElement("container");
			this.editorManagerView = base.FindControl<EditorManagerView>("editorManagerView");
			this.buttonCancel = base.FindElement<Button>("buttonCancel");
			this.buttonOk = base.FindElement<Button>("buttonOk");
		}	
	}
}
