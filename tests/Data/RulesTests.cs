/*
 * Checks the data layer's condition and filter parsers on a new game started for each test. Each
 * helper wraps a fragment in a check or filter element, parses it and reads the result. Dispose
 * quits that game, so every test begins from its own data root.
 */
using System;
using System.Linq;
using DriftwoodIsland.Data;
using Xunit;

namespace DriftwoodIsland.Tests.Data
{
    public class RulesTests : IDisposable
    {
        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        static bool Passes (string conditions)
        {
            // A fragment passes when the parsed check reports canTrigger; null is given as the
            // parse's second argument.
            return Check.Parse ("<check>" + conditions + "</check>", null).canTrigger;
        }

        static string[] Ids (string filter)
        {
            return Collection.Filter.Parse ("<filter>" + filter + "</filter>", null).Select (b => b.Id).ToArray ();
        }

        [Fact]
        public void AnEqualBoundAndAMemoryAreCheckedAsWritten ()
        {
            GameHarness.StartNew ();
            // On a new game the driftwood forage's progress is 0, so the equal="0" bound holds and
            // equal="1" fails.
            Assert.True (Passes ("<locationProgress equal=\"0\"><one id=\"forage_driftwood\"/></locationProgress>"));
            Assert.False (Passes ("<locationProgress equal=\"1\"><one id=\"forage_driftwood\"/></locationProgress>"));

            string met = "<hasMemory id=\"met_stranger\"><one id=\"person_anna\"/></hasMemory>";
            Assert.False (Passes (met));
            // Parsing this gain applies it: the memory is added to Anna, so the same check that
            // failed above now passes.
            Gain.Parse ("<gain><addMemory id=\"met_stranger\"><one id=\"person_anna\"/></addMemory></gain>");
            Assert.True (Passes (met));
        }

        [Fact]
        public void UnknownAndKnownPickAmongTheLockedOrTheUnlockedAndKeepWhatEarlierTagsAdded ()
        {
            GameHarness.StartNew ();
            // The one tag adds person_anna first, then unknown with num 1 adds one locked person,
            // so two ids come back in tag order.
            string[] ids = Ids ("<one id=\"person_anna\"/><unknown id=\"person\" num=\"1\"/>");
            Assert.Equal (2, ids.Length);
            Assert.Equal ("person_anna", ids[0]);
            Assert.Contains (ids[1], new[] { "person_cora", "person_dora" });

            // Run ten times, since known picks among candidates: every run must give
            // forage_driftwood alone.
            for (int i = 0; i < 10; i++) {
                Assert.Equal (new[] { "forage_driftwood" }, Ids ("<known id=\"forage\" num=\"1\"/>"));
            }
        }
    }
}
