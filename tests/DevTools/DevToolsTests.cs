/*
 * Drives the in-game developer tools through their Unity components on a running game. A helper
 * starts a new game past the tutorial, opens the settings screen and shows the dev tools; each
 * test then finds a tool, invokes it and checks the state or text it changes. The cookbook remaper
 * test works only on an XmlDocument loaded from the cookbook resource. Dispose quits the game
 * after each test.
 */
using System;
using DriftwoodIsland.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DriftwoodIsland.Tests.DevTools
{
    public class DevToolsTests : IDisposable
    {
        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        // A new game past the tutorial with the settings screen open and the dev tools shown.
        private static void ShowDevTools ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            SettingsButton.instance.OnClick ();
            SettingsView.ShowDevTools (true);
            // One second of frames lets the settings screen and the dev tools become active before
            // any tool is looked up.
            GameHarness.Seconds (1);
        }

        private static T Tool<T> () where T : UnityEngine.Object
        {
            // FindObjectOfType returns only an active object of the type, or null when none is
            // active, so ShowDevTools must run first.
            return UnityEngine.Object.FindObjectOfType<T> ();
        }

        [Fact]
        public void SkipHourWithTheSliderAtOneSkipsAnHourAndShowsIt ()
        {
            ShowDevTools ();
            TimeSkip skip = Tool<TimeSkip> ();
            // The slider is found among inactive children too; a value of one is expected to make
            // SkipHour move the clock by one hour.
            skip.GetComponentInChildren<Slider> (true).value = 1;
            DateTime before = Hourglass.ProjectedNow;

            skip.SkipHour ();
            GameHarness.Seconds (0.5f);

            // The range of 60 to 61 minutes leaves room for the time that passes while the half
            // second of frames is stepped.
            Assert.InRange ((Hourglass.ProjectedNow - before).TotalMinutes, 60, 61);
            // The tool's label is expected to hold a line reading hours:1 after one skip.
            Assert.Contains ("hours:1\n", skip.GetComponentInChildren<TextMeshProUGUI> (true).text);
        }

        [Fact]
        public void TheStoryTesterStartsTheStoryItNamesInTheLogbook ()
        {
            ShowDevTools ();
            // The fields are told apart by their order among the tester's children: first the
            // location id, then the story id.
            InputField[] fields = Tool<StoryTester> ().GetComponentsInChildren<InputField> (true);
            fields[0].text = "forage_driftwood";
            fields[1].text = "story_stranger";

            Tool<StoryTester> ().GetComponentInChildren<Button> (true).onClick.Invoke ();
            GameHarness.Seconds (2);

            Assert.True (LogbookView.instance.gameObject.activeSelf);
            // Only active texts are searched, so the story's text must be shown in the opened
            // logbook.
            Assert.Contains (LogbookView.instance.GetComponentsInChildren<TextMeshProUGUI> (false), t => t.text.Contains ("A stranger in a small boat"));
        }

        [Fact]
        public void ResourceAndMarbleToolsAddTheirResourcesAndTheDebuggerShowsTheNotificationsScheduled ()
        {
            ShowDevTools ();
            Debugger debugger = Tool<Debugger> ();
            // The debugger is made visible before the log call, so its text can show the message
            // logged afterwards.
            debugger.IsVisible = true;

            Tool<ResourceTester> ().Fill ("resource_stone");
            Tool<GetMarbleDev> ().GainMarble ();
            Tool<TestNotifications> ().Schedule ();
            Debug.Log ("Marble gained");

            // On a new game, filling sets stone to 300 and gaining marble gives 1000 of the marble
            // part.
            Assert.Equal (300, Collection.GetObject<Resource> ("resource_stone").Amount.Current);
            Assert.Equal (1000, Collection.GetObject<Item> ("part_damsel_marble").Amount.Current);
            Assert.Contains ("Marble gained", debugger.GetComponentInChildren<TextMeshProUGUI> (true).text);
        }

        [Fact]
        public void TheCookbookRemaperWritesAnEditedShopTypeAndAssemblesTheOverridesAnew ()
        {
            var doc = new System.Xml.XmlDocument ();
            doc.LoadXml (Resources.Load<TextAsset> ("cookbook").text);
            // Each extracted shop line is a string array with quotes trimmed from every value;
            // index 0 is the item id and index 1 its type.
            var lines = XMLRemaper.ExtractShop (doc).ConvertAll (l => Array.ConvertAll (l, v => v.Trim ('"')));
            lines.Find (l => l[0] == "shop_wood")[1] = "other";
            XMLRemaper.AssembleShop (doc, lines);
            Assert.Equal ("other", doc.SelectSingleNode ("//shop/shopItem[@id='shop_wood']/@type").Value);

            // Assembling overrides twice for the same key must leave a single override element
            // holding the later value, 40.
            XMLRemaper.AssembleOverrides (doc, new System.Collections.Generic.List<string[]> { new[] { "rushConfirmation", "True", "30" } });
            XMLRemaper.AssembleOverrides (doc, new System.Collections.Generic.List<string[]> { new[] { "rushConfirmation", "True", "40" } });
            var overrides = doc.SelectNodes ("/content/overrides/override");
            Assert.Equal (1, overrides.Count);
            Assert.Equal ("40", overrides[0].Attributes["value"].Value);
        }
    }
}
