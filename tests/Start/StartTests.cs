/*
 * Checks a game's start: a new game is built from the cookbook with people and resources, and the
 * projected clock moves as frames run. After a restart the game is no longer new, and a changed
 * resource comes back from the save.
 */
using System;
using System.Linq;
using DriftwoodIsland.Data;
using Xunit;

namespace DriftwoodIsland.Tests.Start
{
    public class StartTests : IDisposable
    {
        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        [Fact]
        public void ANewGameStartsFromTheCookbookTicksAndContinuesFromItsSaveAfterARestart ()
        {
            GameHarness.StartNew ();

            Assert.True (Collection.IsNewGame);
            Assert.NotEmpty (Collection.GetGroup<Person> ("person"));
            Assert.NotNull (Collection.GetObject<Resource> ("resource_wood"));
            DateTime before = Hourglass.ProjectedNow;
            GameHarness.Seconds (3);
            Assert.True (Hourglass.ProjectedNow > before);

            var wood = Collection.GetObject<Resource> ("resource_wood");
            wood.Amount.RawCurrent = 123;
            GameHarness.Restart ();

            Assert.False (Collection.IsNewGame);
            Assert.Equal (123, Collection.GetObject<Resource> ("resource_wood").Amount.Current);
        }
    }
}
