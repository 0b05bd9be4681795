/*
 * Binds the shared variable editor logic to character variables. Declarations and the list of
 * retired ids come from the loaded scenario data, while values live in the variable container of
 * the current character scenario, so that scenario must be loaded before use.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Variable;
using System;
using System.Collections.Generic;

namespace QuestNotesCommon.ViewModel.Editor.Variable
{
	public class CharacterVariableEditorViewModel : VariableEditorViewModelBase
	{
		protected override IList<VariableDeclare> GetDeclares()
		{
			return UserDataManager.ScenarioData.CharacterVariables;
		}


		protected override IList<string> GetObsoleteDeclares()
		{
			return UserDataManager.ScenarioData.CharacterVariableIds;
		}

		protected override IVariableContainer GetContainer()
		{
			return DataContainerManager.CharacterScenarioContainer.GetCurrentCharacterScenario().VariableContainer;
		}

		protected override VariableType Type
		{
			get { return VariableType.Character; }
		}

		protected override string Name
		{
			get { return "キャラクター変数"; }
		}
	}
}
