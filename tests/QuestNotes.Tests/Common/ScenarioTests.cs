/*
 * Checks that a scenario event survives serialization and then runs. Three commands are written,
 * read back with their concrete types and run through an EventInvoker. Together they compute a
 * variable and pay that amount to the hero.
 */
using System.Linq;
using QuestNotesCommon.Command;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using Xunit;
using Character = QuestNotesCommon.Model.Entity.Character;

namespace QuestNotes.Tests.Common
{
    [Collection(nameof(GameHost))]
    public class ScenarioTests
    {
        private readonly Character _hero;

        public ScenarioTests()
        {
            // クエスト「scenario」に参加中
            _hero = GameHost.Start();
            // The hero is put into the quest "scenario", with a matching CharacterScenario record.
            _hero.CharacterBase.PlayerCharacter.CurrentScenarioId = "scenario";
            DataContainerManager.CharacterScenarioContainer.Set(new CharacterScenario { Id = "hero-scenario", Scenario = new Scenario { Id = "scenario" } });
        }

        [Fact]
        public void AnEventReadBackFromTheScenarioRunsEachCommandThroughItsConsumer()
        {
            var scenario = new ScenarioData { Id = "scenario" };
            var eventData = new EventData { Id = "1", Name = "reward" };
            // reward is set to 30, then increased by 20, giving 50; the money command reads it
            // through the %reward reference.
            eventData.CommandList.Add(new VariableCommand { VariableId = "reward", Value = "30" });
            eventData.CommandList.Add(new VariableCommand { VariableId = "reward", OperationType = VariableOperationCommandBase.VariableOperationType.Plus, Value = "20" });
            eventData.CommandList.Add(new MoneyCommand { CharacterId = "hero", Value = new VariableProperty<int>("%reward") });
            scenario.EventList.Add(eventData);

            var read = SerializeUtility.Serialize(scenario).Deserialize<ScenarioData>();

            var commands = read.EventList.Single().CommandList;
            // The read-back list keeps each command's own type, and the money command's value
            // stays an unresolved "%reward".
            Assert.Equal(new[] { typeof(VariableCommand), typeof(VariableCommand), typeof(MoneyCommand) }, commands.Select(p => p.GetType()));
            Assert.Equal("%reward", ((MoneyCommand)commands[2]).Value.Value);

            var invoker = new EventInvoker { EventData = read.EventList.Single() };
            Assert.True(GameHost.Wait(invoker.Invoke()));

            Assert.Equal("50", UserDataManager.VariableManager.Get("reward", invoker));
            // The money may update after the invoker's task has ended, so this polls for up to
            // five seconds before asserting 100 + 50 = 150.
            System.Threading.SpinWait.SpinUntil(() => _hero.CharacterBase.PlayerCharacter.Money == 150, 5000);
            Assert.Equal(150, _hero.CharacterBase.PlayerCharacter.Money);
            Assert.Contains("50ルド手に入れた。", GameHost.View.Messages);
        }
    }
}
