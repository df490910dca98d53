using System;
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
            return Check.Parse ("<check>" + conditions + "</check>", null).canTrigger;
        }

        [Fact]
        public void AnEqualBoundAndAMemoryAreCheckedAsWritten ()
        {
            GameHarness.StartNew ();
            Assert.True (Passes ("<locationProgress equal=\"0\"><one id=\"forage_driftwood\"/></locationProgress>"));
            Assert.False (Passes ("<locationProgress equal=\"1\"><one id=\"forage_driftwood\"/></locationProgress>"));

            string met = "<hasMemory id=\"met_stranger\"><one id=\"person_anna\"/></hasMemory>";
            Assert.False (Passes (met));
            Gain.Parse ("<gain><addMemory id=\"met_stranger\"><one id=\"person_anna\"/></addMemory></gain>");
            Assert.True (Passes (met));
        }
    }
}
