/*
 * Checks value types of the model with no game running. Location covers distance, adjacency,
 * direction, use as a dictionary key, the NoLocation marker and reading from JSON sent by the
 * page. VariableProperty covers literal text, variable references and XML serialization.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using PhoneGapSharpCore;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Variable;
using Xunit;

namespace QuestNotes.Tests.Common
{
    public class LocationTests
    {
        [Fact]
        public void DistanceCountsADiagonalStepAsOne()
        {
            // The distance is the larger of the two axis differences: from (2,3) to (5,7) they are
            // 3 and 4, so 4.
            Assert.Equal(4, new Location(2, 3).GetDistance(new Location(5, 7)));
            Assert.Equal(3, new Location(3, 3).GetDistance(new Location(0, 3)));
        }

        [Fact]
        public void IsNextHoldsForTheEightNeighboursAndTheSameSquare()
        {
            var center = new Location(5, 5);
            // (6,4) is one step away on each axis, so it counts as next to (5,5); (7,5) is two
            // steps away on x.
            Assert.True(center.IsNext(new Location(6, 4)));
            Assert.True(center.IsNext(new Location(5, 5)));
            Assert.False(center.IsNext(new Location(7, 5)));
        }

        [Fact]
        public void DirectionCombinesFlagsWithDownAsGrowingY()
        {
            var center = new Location(5, 5);
            // (6,4) has a larger x and a smaller y, which gives Up | Right; a smaller y is up.
            Assert.Equal(Directions.Up | Directions.Right, center.GetDirection(new Location(6, 4)));
            // AddX(-1).AddY(1) gives (4,6), which is Down | Left.
            Assert.Equal(Directions.Down | Directions.Left, center.GetDirection(center.AddX(-1).AddY(1)));
            Assert.Equal(Directions.None, center.GetDirection(center));
            Assert.Equal(Directions.None, center.GetDirection(null));
        }

        [Fact]
        public void EqualLocationsAreOneKeyAndNoLocationIsNotOnTheBoard()
        {
            // Lookup with a separate (1,2) instance only works if equal locations are equal and
            // hash alike.
            var previous = new Dictionary<Location, Location>();
            previous[new Location(1, 2)] = new Location(0, 0);
            Assert.True(previous.ContainsKey(new Location(1, 2)));
            Assert.True(new Location(1, 2) != Location.NoLocation);
            // NoLocation differs from both a real square and the default value, so it can mark "no
            // location".
            Assert.NotEqual(default(Location), Location.NoLocation);
        }

        [Fact]
        public void TheLocationThePageSendsIsRead()
        {
            var location = (Location)ScriptCaller.ConvertValue("{\"X\":3,\"Y\":4}", typeof(Location));
            Assert.Equal(new Location(3, 4), location);
        }
    }

    public class VariablePropertyTests
    {
        public class Holder
        {
            public VariableProperty<int> Count { get; set; }
        }

        [Fact]
        public void LiteralsAreKeptAsInvariantText()
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes 1.5 as "1,5", so "1.5" can only come from culture-invariant text. The
            // finally block restores the culture for later tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("100", (string)(VariableProperty<int>)100);
                Assert.Equal("1.5", (string)(VariableProperty<double>)1.5);
                VariableProperty<string> text = "abc";
                Assert.Equal("abc", (string)text);
                Assert.Null((string)(VariableProperty<int?>)null);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AVariableReferenceIsKeptUntilItIsResolved()
        {
            // Text starting with % is kept unchanged as both Value and ToString.
            var property = new VariableProperty<int>("%hp[0]");
            Assert.Equal("%hp[0]", property.Value);
            Assert.Equal("%hp[0]", property.ToString());
        }

        [Fact]
        public void XmlSerializerRoundTripsTheValue()
        {
            // XmlSerializer needs Holder to be a public type with a public get/set property, which
            // is why it is a nested public class.
            var serializer = new XmlSerializer(typeof(Holder));
            var writer = new StringWriter();
            serializer.Serialize(writer, new Holder { Count = new VariableProperty<int>("%count") });
            var read = (Holder)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal("%count", read.Count.Value);
        }
    }
}
