/*
 * Checks that settings screen texts come from the localization table, that switching language
 * changes both texts and fonts, and that sound and notification choices survive a restart. Each
 * test starts a new game through GameHarness and opens the settings view through its button;
 * Dispose puts English back before quitting.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DriftwoodIsland.Tests.LocalizationArea
{
    public class LocalizationTests : IDisposable
    {
        public void Dispose ()
        {
            // English is set back in case a test fails before switching back itself.
            Localization.SetLanguage ("en", false);
            GameHarness.Quit ();
        }

        // Opens the settings screen; gives its sound and notifications toggles, in that order.
        private static ButtonToggle[] OpenSettings ()
        {
            SettingsButton.instance.OnClick ();
            GameHarness.Seconds (1);
            // Passing true includes inactive toggles; they come back in child order.
            return UnityEngine.Object.FindObjectOfType<SettingsView> ().GetComponentsInChildren<ButtonToggle> (true);
        }

        private static string Text (Component c)
        {
            // Reads the first text component below c, inactive ones included.
            return c.GetComponentInChildren<TextMeshProUGUI> (true).text;
        }

        [Fact]
        public void ScreenTextsComeFromTheShippedTableAndAMissingIdShowsAsItsId ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            ButtonToggle[] toggles = OpenSettings ();

            Assert.Equal ("Sound on", Text (toggles[0]));
            Assert.Equal ("Notifications on", Text (toggles[1]));
            // An id absent from the table comes back as its number in text.
            Assert.Equal ("99999", Localization.Get (99999));
        }

        [Fact]
        public void SwitchingTheLanguageChangesTheTextsAndTheFonts ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            ButtonToggle sound = OpenSettings ()[0];
            // The forage handle's title text is the one with FontReplace, so its font follows the
            // language.
            TextMeshProUGUI title = Game.ForageView.HandleView.GetComponentInChildren<FontReplace> (true).GetComponent<TextMeshProUGUI> ();
            Assert.Equal ("TitleFont", title.font.name);

            Localization.SetLanguage ("ja", false);
            // Half a second lets the Japanese texts and font be applied.
            GameHarness.Seconds (0.5f);
            Assert.Equal ("サウンド オン", Text (sound));
            Assert.Equal ("NotoSansJP", title.font.name);

            // No time passes here, so switching back to English takes effect at once.
            Localization.SetLanguage ("en", false);
            Assert.Equal ("Sound on", Text (sound));
            Assert.Equal ("TitleFont", title.font.name);
        }

        [Fact]
        public void SoundAndNotificationsTurnedOffInSettingsStayOffAfterARestart ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // Tapping every toggle turns both sound and notifications off.
            foreach (ButtonToggle toggle in OpenSettings ()) {
                toggle.GetComponentInChildren<Button> (true).onClick.Invoke ();
            }
            Assert.Equal (0f, AudioListener.volume);

            GameHarness.Restart ();
            // Volume is already zero right after the restart, before any game time passes.
            Assert.Equal (0f, AudioListener.volume);
            GameHarness.Seconds (1);
            ButtonToggle[] toggles = OpenSettings ();
            Assert.False (toggles[0].isOn);
            Assert.False (toggles[1].isOn);
            Assert.Equal ("Notifications off", Text (toggles[1]));
        }
    }
}
