/*
 * Checks two behaviours of the data-context classes. A context's Value keeps only an object of the
 * type that context is for, and reads back null after a value of any other type is assigned.
 * GenChildToParentEvent builds an event addressed to the child's ParentKey, unless a different key
 * is passed.
 */
using System;
using Puzzle.Predefine.Domains.Infrastructure;
using Puzzle.Predefine.Domains.Services.Quote;
using TCQuoteWrapperAPILib;
using Xunit;

namespace TCoreQuoteService.Tests
{
    public class ContextTests
    {
        [Fact]
        public void Contexts_KeepOnlyValuesOfTheirOwnType()
        {
            DayKWorkSetDataContext dayK = new DayKWorkSetDataContext { Key = "k", Value = new DayKDataCount() };
            Assert.IsType<DayKDataCount>(dayK.Value);
            // Assigning a MinKDataCount to the day-bar context does not keep the earlier
            // DayKDataCount; the property becomes null.
            dayK.Value = new MinKDataCount();
            Assert.Null(dayK.Value);

            Assert.Null(new GreeksStoreDataContext { Value = new QuoteData("s", SymbolType.Option) }.Value);
            Assert.NotNull(new GreeksRawDataContext { Value = new OptionGreeks("s", "REAL", new Newtonsoft.Json.Linq.JObject()) }.Value);

            SnapshotQuoteWorkSetDataContext snapshot = new SnapshotQuoteWorkSetDataContext { Value = Tuple.Create("20250102", new QuoteData("s", SymbolType.Option)) };
            Assert.NotNull(snapshot.Value);
            // The snapshot context checks the tuple's second item too, so a date paired with
            // GreeksData reads back as null.
            snapshot.Value = Tuple.Create("20250102", new GreeksData("s"));
            Assert.Null(snapshot.Value);
        }

        [Fact]
        public void GenChildToParentEvent_GoesToTheChildsParentUnlessAnotherIsGiven()
        {
            DayKWorkSetChildDataContext child = new DayKWorkSetChildDataContext { ParentKey = "parent" };
            EPHeirarchyChildToParentEventBase own = child.GenChildToParentEvent(5);
            Assert.Equal(("parent", (object)5), (own.ParentKey, own.Value));
            Assert.Equal("other", child.GenChildToParentEvent(6, "other").ParentKey);

            GreeksWorkSetChildDataContext greeks = new GreeksWorkSetChildDataContext { ParentKey = "parent" };
            // The Greeks child accepts a null value and still addresses its parent.
            Assert.Equal("parent", greeks.GenChildToParentEvent(null).ParentKey);
            Assert.Equal("other", greeks.GenChildToParentEvent(null, "other").ParentKey);
        }
    }
}
