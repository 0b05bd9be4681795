using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using PhoneGapSharpCore;
using QuestNotes.Tests.Common;
using QuestNotes.Tests.Framework;
using QuestNotesAndroid;
using QuestNotesClientHtml.View.Main.Editor;
using QuestNotesClientHtml.View.Main.Editor.Trigger;
using QuestNotesClientHtml.View.Main.Window;
using LabelAttribute = QuestNotesCommon.Attribute.LabelAttribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Trigger;
using Xunit;

namespace QuestNotes.Tests.Client
{
    /// <summary>
    /// The trigger editor (issue 22) as examples/TriggerEditor joins it: a window for the timing Target, on the
    /// program started with a recording web view, driven by the page's calls.
    /// </summary>
    [Collection(nameof(GameHost))]
    public class TriggerEditorTests
    {
        private readonly RecordingWebView _webView = new RecordingWebView();

        private readonly List<TriggerBase> _edited = new List<TriggerBase>();

        public TriggerEditorTests()
        {
            App.Start(_webView);
            ConsumerContainer.Initialize(new[] { typeof(UserDataManager).Assembly, typeof(EditorViewBase).Assembly });
            UserDataManager.Character = new Character { CharacterBase = new CharacterBase { Name = "editor" } };
            Call("OnLoaded", "800", "1280");
            Call("OnAssetLoaded");
        }

        [Fact]
        public void TheEditedTriggerCarriesTheValuesTypedAndCancelHandsNothing()
        {
            var window = Open(new StatusTrigger());
            Select(Column(window, "Status"), Statuses.HP);
            Select(Column(window, "Type"), ComparisonOperator.GreaterOrEqual);
            var ok = BindManager.Instance.Call(window.Id + ".buttonOk.OnClicked");
            Answer(Column(window, "Value").Id + "input", "50");
            Answer(Column(window, "IsPercent").Id + "selectChoice", "true");
            Answer(Column(window, "CharacterId").Id + "input", "");
            Assert.True(ok.Wait(5000));

            var status = Assert.IsType<StatusTrigger>(_edited.Single());
            Assert.Equal(new object[] { Statuses.HP, ComparisonOperator.GreaterOrEqual, 50, true },
                new object[] { status.Status, status.Type, status.Value.GetActualValue(), status.IsPercent });

            Call(Open(new StatusTrigger()).Id + ".buttonCancel.OnClicked");
            Assert.Single(_edited);
            Assert.Empty(_webView.RootControl.Controls);
            Assert.Empty(_webView.Exceptions);
        }

        [Fact]
        public void ANestedTriggerIsEditedInASecondWindowWhoseResultLandsInTheFirst()
        {
            var window = Open(new EquipTrigger());
            Select(Column(window, "EquipType"), EquipTrigeerType.Trigger);
            Call(Column(window, "Trigger").Id + ".buttonTrigger.OnClicked");
            var nested = _webView.RootControl.Controls.OfType<WindowView<TriggerEdtiWindowView>>().Last().WindowContent;
            Select(Column(nested, "Operator"), ComparisonOperator.NotEqual);
            var ok = BindManager.Instance.Call(nested.Id + ".buttonOk.OnClicked");
            Answer(Column(nested, "Reference").Id + "input", "");
            Answer(Column(nested, "Value").Id + "input", "ポーション");
            Assert.True(ok.Wait(5000));
            ok = BindManager.Instance.Call(window.Id + ".buttonOk.OnClicked");
            Answer(Column(window, "Count").Id + "input", "2");
            Answer(Column(window, "ItemId").Id + "input", "");
            Answer(Column(window, "CharacterId").Id + "input", "");
            Assert.True(ok.Wait(5000));

            var equip = Assert.IsType<EquipTrigger>(_edited.Single());
            Assert.Equal(new object[] { EquipTrigeerType.Trigger, 2, "ポーション", ComparisonOperator.NotEqual },
                new object[] { equip.EquipType, equip.Count, equip.Trigger.Value.Value, equip.Trigger.Operator });
            Assert.Empty(_webView.Exceptions);
        }

        private void Call(string target, params string[] args)
        {
            BindManager.Instance.Call(target, args).Wait();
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
            PropertyChanged("bind" + manager.Id + ".SelectedValue", sample.ToString());
            return window.WindowContent;
        }

        private static EditorColumnView Column(TriggerEdtiWindowView window, string property)
        {
            var manager = window.Controls.OfType<EditorManagerView>().Single();
            return manager.Controls.Single().Controls.OfType<EditorColumnView>().Single(p => p.EditableProperty.PropertyInfo.Name == property);
        }

        private void Select(EditorColumnView column, Enum value)
        {
            PropertyChanged("bind" + column.Id + ".SelectedValue", LabelAttribute.GetText(value));
        }

        private void PropertyChanged(string path, string value)
        {
            Call("OnPropertyChanged", "|" + JsonConvert.SerializeObject(new { propertyName = path, value = "|" + value }));
        }

        /// <summary>
        /// the page's answer to the program's read of an element's value (what the person typed there)
        /// </summary>
        private void Answer(string elementId, string value)
        {
            string script = null;
            Assert.True(SpinWait.SpinUntil(() => (script = _webView.Last("$('#" + elementId + "')")) != null, 5000), elementId);
            var taskId = Regex.Match(script, @"setTaskResult\('(\w+)'").Groups[1].Value;
            Call("SetTaskResult", "|" + JsonConvert.SerializeObject(new { taskId = taskId, value = "|" + value }));
        }
    }
}
