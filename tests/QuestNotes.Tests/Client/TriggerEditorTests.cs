/*
 * Opens the trigger editor window on a started page and fills it in the way the page would,
 * through OnPropertyChanged and SetTaskResult console calls. Open builds the window, subscribes
 * Edited so that every handed-out trigger lands in _edited, and chooses the trigger type. Column
 * then finds a property's editor column inside that window. Values are fed in two ways. Select
 * sends a dropdown choice at once. Answer is used after OK is clicked, because each of its calls
 * waits for the script through which the program reads an input, and then returns the typed text
 * under that read's task id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using QuestNotesClientHtml.View.Main.Editor;
using QuestNotesClientHtml.View.Main.Editor.Trigger;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Trigger;
using Xunit;
using LabelAttribute = QuestNotesCommon.Attribute.LabelAttribute;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// The trigger editor as examples/TriggerEditor joins it: a window for the timing Target on the started
    /// program, driven by the page's calls made the way the console makes them.
    /// </summary>
    public class TriggerEditorTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own started page.
        /// </summary>
        private readonly ConsoleWebView.ConsoleWebView _page = ClientHost.Start();

        /// <summary>
        /// Collects every trigger that Edited hands out in the current test, from nested windows as
        /// well.
        /// </summary>
        private readonly List<TriggerBase> _edited = new List<TriggerBase>();

        public TriggerEditorTests()
        {
            _page.Call("OnLoaded 800 1280");
            _page.Call("OnAssetLoaded");
            // A current character is set for the editor to work with and is removed again in
            // Dispose.
            UserDataManager.Character = new Character { CharacterBase = new CharacterBase { Name = "editor", PlayerCharacter = new PlayerCharacter() } };
            // no main screen (an earlier test may have entered the game): the window goes on the root, as in the example
            UserDataManager.MainView = null;
        }

        /// <summary>
        /// Clears the shared character so that tests running later don't find this editor's one.
        /// </summary>
        public void Dispose()
        {
            UserDataManager.Character = null;
        }

        [Fact]
        public void TheEditedTriggerCarriesTheValuesTypedAndCancelHandsNothing()
        {
            var window = Open(new StatusTrigger());
            Select(Column(window, "Status"), Statuses.HP);
            Select(Column(window, "Type"), ComparisonOperator.GreaterOrEqual);
            _page.Call(window.Id + ".buttonOk.OnClicked");
            // The answers only come after OK, because OK is what makes the program ask the page
            // for each input. Each Answer waits for its own read.
            Answer(Column(window, "Value").Id + "input", "50");
            Answer(Column(window, "IsPercent").Id + "selectChoice", "true");
            Answer(Column(window, "CharacterId").Id + "input", "");

            // Waits up to five seconds for Edited. The answers are processed apart from this
            // thread.
            Assert.True(SpinWait.SpinUntil(() => _edited.Count == 1, 5000));
            var status = Assert.IsType<StatusTrigger>(_edited.Single());
            // The text "50" comes back as the number 50 through GetActualValue, and "true" from
            // the choice comes back as IsPercent.
            Assert.Equal(new object[] { Statuses.HP, ComparisonOperator.GreaterOrEqual, 50, true },
                new object[] { status.Status, status.Type, status.Value.GetActualValue(), status.IsPercent });

            var cancelled = Open(new StatusTrigger());
            _page.Call(cancelled.Id + ".buttonCancel.OnClicked");
            // Cancelling hands nothing to Edited, so the count stays at the single trigger from
            // the first window.
            Assert.Single(_edited);
            Assert.DoesNotContain(cancelled.Window, _page.RootControl.Controls);
        }

        [Fact]
        public void ANestedTriggerIsEditedInASecondWindowWhoseResultLandsInTheFirst()
        {
            var window = Open(new EquipTrigger());
            Select(Column(window, "EquipType"), EquipTrigeerType.Trigger);
            _page.Call(Column(window, "Trigger").Id + ".buttonTrigger.OnClicked");
            // The nested editor is the last trigger window added to the root controls.
            var nested = _page.RootControl.Controls.OfType<WindowView<TriggerEdtiWindowView>>().Last().WindowContent;
            Select(Column(nested, "Operator"), ComparisonOperator.NotEqual);
            _page.Call(nested.Id + ".buttonOk.OnClicked");
            Answer(Column(nested, "Reference").Id + "input", "");
            Answer(Column(nested, "Value").Id + "input", "ポーション");
            // The outer column's header text is set only once the nested result has arrived, so
            // the outer OK must wait for it.
            _page.WaitForScript(Column(window, "Trigger").Id + "divTriggerHeader').text(");
            _page.Call(window.Id + ".buttonOk.OnClicked");
            Answer(Column(window, "Count").Id + "input", "2");
            Answer(Column(window, "ItemId").Id + "input", "");
            Answer(Column(window, "CharacterId").Id + "input", "");

            Assert.True(SpinWait.SpinUntil(() => _edited.Count == 1, 5000));
            var equip = Assert.IsType<EquipTrigger>(_edited.Single());
            Assert.Equal(new object[] { EquipTrigeerType.Trigger, 2, "ポーション", ComparisonOperator.NotEqual },
                new object[] { equip.EquipType, equip.Count, equip.Trigger.Value.Value, equip.Trigger.Operator });
        }

        [Fact]
        public void TextTypedIntoANumberColumnLeavesItsValueAndTheRestIsEdited()
        {
            var window = Open(new EquipTrigger());
            _page.Call(window.Id + ".buttonOk.OnClicked");
            // "two" cannot be read as a number, so Count keeps its value. The assert below shows
            // that value as 1.
            Answer(Column(window, "Count").Id + "input", "two");
            Answer(Column(window, "ItemId").Id + "input", "ポーション");
            Answer(Column(window, "CharacterId").Id + "input", "");

            Assert.True(SpinWait.SpinUntil(() => _edited.Count == 1, 5000));
            var equip = Assert.IsType<EquipTrigger>(_edited.Single());
            Assert.Equal(new object[] { 1, "ポーション" }, new object[] { equip.Count, equip.ItemId });
        }

        /// <summary>
        /// the example's window, with the trigger type of a sample chosen from its list the way the page chooses it
        /// </summary>
        private TriggerEdtiWindowView Open(TriggerBase sample)
        {
            var window = new WindowView<TriggerEdtiWindowView>();
            window.WindowContent.EditableTimingType = EditableTimingType.Target;
            window.WindowContent.Edited += (s, e) => _edited.Add(e.Value);
            window.Show();
            var manager = window.WindowContent.Controls.OfType<EditorManagerView>().Single();
            // The trigger type is chosen by sending the sample's ToString text as the selected
            // value, the way the page's dropdown reports a choice.
            PropertyChanged("bind" + manager.Id + ".SelectedValue", sample.ToString());
            return window.WindowContent;
        }

        private static EditorColumnView Column(TriggerEdtiWindowView window, string property)
        {
            // The manager holds a single editor, and that editor holds one column for each
            // editable property.
            var editor = window.Controls.OfType<EditorManagerView>().Single().Controls.Single();
            return editor.Controls.OfType<EditorColumnView>().Single(p => p.EditableProperty.PropertyInfo.Name == property);
        }

        private void Select(EditorColumnView column, Enum value)
        {
            // The choice is sent as the enum value's label text, which the column matches to pick
            // the value.
            PropertyChanged("bind" + column.Id + ".SelectedValue", LabelAttribute.GetText(value));
        }

        private void PropertyChanged(string path, string value)
        {
            Call("OnPropertyChanged", new { propertyName = path, value = "|" + value });
        }

        /// <summary>
        /// the page's answer to the program's read of an element's value (what the person typed there)
        /// </summary>
        private void Answer(string elementId, string value)
        {
            var script = _page.WaitForScript("$('#" + elementId + "')");
            // The task id is taken from the setTaskResult('…' call inside the read script. The
            // value gets the same "|" prefix as PropertyChanged values.
            Call("SetTaskResult", new { taskId = Regex.Match(script, @"setTaskResult\('(\w+)'").Groups[1].Value, value = "|" + value });
        }

        /// <summary>
        /// a console line whose argument is an object as JSON: target "|{\"name\":…}"
        /// </summary>
        private void Call(string target, object argument)
        {
            var json = "|" + JsonConvert.SerializeObject(argument);
            // Backslashes are doubled before quotes are escaped, so the backslashes added for
            // quotes are not doubled again. For example, {"a":1} is sent as "|{\"a\":1}".
            _page.Call(target + " \"" + json.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
        }
    }
}
