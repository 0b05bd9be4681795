/*
 * Binds the variable editor logic to local variables, which have neither a declaration list nor
 * retired ids. Values live in the invoker of the running main event, and with no main event the
 * container is null, so Add returns false.
 */
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Variable;
using System;
using System.Collections.Generic;

namespace QuestNotesCommon.ViewModel.Editor.Variable
{
	public class LocalVariableEditorViewModel : VariableEditorViewModelBase
	{
		protected override IList<VariableDeclare> GetDeclares()
		{
			return null;
		}

		protected override IList<string> GetObsoleteDeclares()
		{
			return null;
		}

		protected override IVariableContainer GetContainer()
		{
			if (UserDataManager.EventManager.HasMainEvent)
			{
				return UserDataManager.EventManager.CurrentEventInvoker.VariableContainer;
			}
			return null;
		}

		protected override VariableType Type
		{
			get { return VariableType.Local; }
		}

		protected override string Name
		{
			get { return "ローカル変数"; }
		}
	}
}
