/*
 * Round-trips game data through the save code's serializer and its byte-array save and load, then
 * checks that bytes which are not a save give null. xUnit builds a new instance for each test, so
 * the constructor gives each test its own temporary data root to write into.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DriftwoodIsland.Data;
using Xunit;

namespace DriftwoodIsland.Tests.Data
{
    public class SaveLoadTests
    {
        public SaveLoadTests ()
        {
            TestData.UseTemporaryDataRoot ();
        }

        [Fact]
        public void ASavedGameComesBackWithItsSubTypesAndSharedObjects ()
        {
            var person = new Person { Id = "person_jack", Group = "person" };
            // Chance and the story's Progress are set to 0 and asserted after loading, so zero
            // values must survive the round trip.
            var forage = new Forage { Id = "forage_beach", Group = "forage", ItemAmount = new ItemAmount { Chance = 0 } };
            // The forage and its assignment point at each other. The person is reachable from the
            // objects map, the group list and the assignment, so the load must rebuild one shared
            // object per reference, not copies.
            var assignment = new Assignment { Location = forage, People = new List<Person> { person } };
            forage.Assignment = assignment;
            var gd = new GameData ();
            gd.Objects [person.Id] = person;
            gd.Objects [forage.Id] = forage;
            gd.Groups ["person"] = new List<Base> { person };
            gd.Assignments.Add (assignment);
            gd.Stories ["story_stranger"] = new Story { Id = "story_stranger", Progress = 0 };

            var saveLoad = new SaveLoad ();
            using (var ms = new MemoryStream ()) {
                // The serializer writes the data to bytes. SaveGame stores them with null as its
                // second argument, and LoadGame reads them back.
                saveLoad.Serializer.Serialize (ms, gd);
                saveLoad.SaveGame (ms.ToArray (), null);
            }
            GameData loaded = saveLoad.LoadGame ();

            // IsType checks that the exact Forage subtype came back from a map typed by its base.
            var loadedForage = Assert.IsType<Forage> (loaded.Objects ["forage_beach"]);
            Person loadedPerson = loadedForage.Assignment.People [0];
            Assert.Same (loaded.Objects ["person_jack"], loadedPerson);
            Assert.Same (loadedPerson, loaded.Groups ["person"] [0]);
            Assert.Same (loadedForage, loadedForage.Assignment.Location);
            Assert.Same (loaded.Assignments [0], loadedForage.Assignment);
            Assert.Equal (0f, loadedForage.ItemAmount.Chance);
            Assert.Equal (0f, loaded.Stories ["story_stranger"].Progress);
        }

        [Fact]
        public void BytesThatAreNotASaveGiveNull ()
        {
            var saveLoad = new SaveLoad ();
            // Five arbitrary bytes, and a two-byte payload passed through Encode then Decode, must
            // each give null rather than game data.
            Assert.Null (saveLoad.GameDataFromByteArray (new byte[] { 1, 2, 3, 4, 5 }));
            Assert.Null (saveLoad.GameDataFromByteArray (saveLoad.Decode (saveLoad.Encode (new byte[] { 8, 0 }))));
        }
    }
}
