/*
 * Checks LocationSelector's shortest path and knockback on the board that GameHost.Start sets up,
 * where the hero acts. Tests in the GameHost collection share state, and xUnit does not run them
 * side by side.
 */
using System.Linq;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.AI;
using QuestNotesCommon.Model.Board;
using Xunit;
using Character = QuestNotesCommon.Model.Entity.Character;

namespace QuestNotes.Tests.Common
{
    [Collection(nameof(GameHost))]
    public class BoardTests
    {
        private readonly Character _hero;

        public BoardTests()
        {
            _hero = GameHost.Start();
        }

        [Fact]
        public void TheShortestPathGoesAroundTilesThatAreMissingWithoutCuttingTheirCorners()
        {
            // 斜めは一歩
            Assert.Equal(2, new LocationSelector().GetShortestPath(_hero, new Location(2, 2)).Count);

            // The wall tips are taken out of the board data, so no path can step on them.
            var wall = new[] { new Location(1, 0), new Location(1, 1) };
            // ToList copies the matches first, so the list is not changed while it is being
            // enumerated.
            foreach (var tip in UserDataManager.BoardData.TipDataList.Where(p => wall.Contains(p.Location)).ToList())
            {
                UserDataManager.BoardData.TipDataList.Remove(tip);
            }

            var path = new LocationSelector().GetShortestPath(_hero, new Location(2, 0));

            // (0,1) (0,2) (1,2)|(1,3) (2,2) (2,1) (2,0): (0,1)→(1,2) は (1,1) の角を削るので通れない
            Assert.Equal(6, path.Count);
            Assert.Equal(new Location(0, 1), path[0]);
            Assert.Equal(new Location(2, 0), path.Last());
            Assert.DoesNotContain(path, p => wall.Contains(p));
        }

        [Fact]
        public void AKnockbackPushesTheTargetAwayFromTheActorOnEachAxis()
        {
            GameHost.Join("goblin", AISideType.Enemy, new Location(2, 1));
            GameHost.Join("slime", AISideType.Enemy, new Location(0, 3));
            var selector = new LocationSelector();

            // The goblin moves +2 on each axis, from (2,1) to (4,3). The slime is pushed only on
            // Y, from (0,3) to (0,4), because it is level with the hero on X.
            Assert.Equal(new Location(4, 3), selector.GetKnockbackLocation("hero", "goblin", 2));
            Assert.Equal(new Location(0, 4), selector.GetKnockbackLocation("hero", "slime", 1));
            // An id that isn't on the board gives NoLocation.
            Assert.Equal(Location.NoLocation, selector.GetKnockbackLocation("hero", "nobody", 1));
        }
    }
}
