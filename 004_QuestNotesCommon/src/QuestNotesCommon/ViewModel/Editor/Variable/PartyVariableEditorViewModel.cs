/*
 * Binds the variable editor logic to party variables. Declarations come from the scenario data,
 * there is no list of retired ids, and values are held in the variable container of the current
 * character's party.
 */
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Variable;
using System;
using System.Collections.Generic;

namespace QuestNotesCommon.ViewModel.Editor.Variable
{
	public class PartyVariableEditorViewModel : VariableEditorViewModelBase
	{
		protected override IList<VariableDeclare> GetDeclares()
		{
			return UserDataManager.ScenarioData.PartyVariables;
		}

		protected override IList<string> GetObsoleteDeclares()
		{
			return null;
		}

		protected override IVariableContainer GetContainer()
		{
			return UserDataManager.Character.Party.VariableContainer;
		}

		protected override VariableType Type
		{
			get { return VariableType.Party; }
		}

		protected override string Name
		{
			get { return "パーティー変数"; }
		}
	}
}
