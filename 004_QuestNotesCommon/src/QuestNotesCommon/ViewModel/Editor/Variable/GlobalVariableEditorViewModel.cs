/*
 * Binds the shared variable editor logic to global variables. Declarations and retired ids come
 * from the scenario data, and values are held in the container of the scenario belonging to the
 * current character scenario, not in the character's own container.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Variable;
using System;
using System.Collections.Generic;

namespace QuestNotesCommon.ViewModel.Editor.Variable
{
	public class GlobalVariableEditorViewModel : VariableEditorViewModelBase
	{
		protected override IList<VariableDeclare> GetDeclares()
		{
			return UserDataManager.ScenarioData.GlobalVariables;
		}

		protected override IList<string> GetObsoleteDeclares()
		{
			return UserDataManager.ScenarioData.GlobalVariableIds;
		}

		protected override IVariableContainer GetContainer()
		{
			return DataContainerManager.CharacterScenarioContainer.GetCurrentCharacterScenario().Scenario.VariableContainer;
		}

		protected override VariableType Type
		{
			get { return VariableType.Global; }
		}

		protected override string Name
		{
			get { return "グローバル変数"; }
		}
	}
}
