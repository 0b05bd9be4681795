/*
 * Groups one editor for each variable kind (global, party, character and local) so all four can be
 * reached from one object. Each is created in the constructor, and the settable properties let it
 * be replaced afterwards.
 */
namespace QuestNotesCommon.ViewModel.Editor.Variable
{
	public class VariableManagerEditorViewModel
	{
		public GlobalVariableEditorViewModel GlobalVariableEditorViewModel { get; set; }

		public PartyVariableEditorViewModel PartyVariableEditorViewModel { get; set; }

		public CharacterVariableEditorViewModel CharacterVariableEditorViewModel { get; set; }

		public LocalVariableEditorViewModel LocalVariableEditorViewModel { get; set; }

		public VariableManagerEditorViewModel()
		{
			GlobalVariableEditorViewModel = new GlobalVariableEditorViewModel();
			PartyVariableEditorViewModel = new PartyVariableEditorViewModel();
			CharacterVariableEditorViewModel = new CharacterVariableEditorViewModel();
			LocalVariableEditorViewModel = new LocalVariableEditorViewModel();
		}
	}
}
