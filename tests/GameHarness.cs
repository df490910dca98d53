using System;
using System.Collections.Generic;
using System.Linq;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DriftwoodIsland.Tests
{
    /// <summary>
    /// Runs the game as the start program does: the Player's scene on a fresh data root, frames
    /// stepped by hand.
    /// </summary>
    public static class GameHarness
    {
        public static string DataRoot { get; private set; }

        /// <summary>
        /// A new game on an empty data root, stepped until it is ready.
        /// </summary>
        public static void StartNew ()
        {
            EngineLoop.Reset ();
            DataRoot = TestData.UseTemporaryDataRoot ();
            Load ();
        }

        /// <summary>
        /// Pauses and quits the running game (it saves), then loads the scene again on the same data.
        /// </summary>
        public static void Restart ()
        {
            Quit ();
            Load ();
        }

        /// <summary>
        /// Presses the top person card, drags it by the given world offset (left forage, down build,
        /// right labor, up explore) and lets go; gives the person.
        /// </summary>
        public static Person Drag (Vector3 offset)
        {
            PersonView card = Game.PeopleView.CurrentView;
            Person person = Game.PeopleView.CurrentModel;
            Camera cam = Camera.allCameras[0];
            Vector2 from = cam.WorldToScreenPoint (card.transform.position);
            Vector2 to = cam.WorldToScreenPoint (card.transform.position + offset);
            card.OnPointerDown (new PointerEventData (null) { position = from });
            Seconds (0.2f);
            card.OnDrag (new PointerEventData (null) { position = to });
            Seconds (0.2f);
            card.OnPointerUp (new PointerEventData (null) { position = to });
            return person;
        }

        /// <summary>
        /// Taps the tutorial's skip button four times, as a player who skips it does.
        /// </summary>
        public static void SkipTutorial ()
        {
            for (int i = 0; i < 4; i++) {
                Game.Tutorial.Cancel ();
            }
            Seconds (1);
        }

        // The texts of the bubbles shown.
        public static string[] Bubbles ()
        {
            return Game.BubbleView.GetComponentsInChildren<TMPro.TextMeshProUGUI> (false).Select (x => x.text).ToArray ();
        }

        // Runs the action and gives the errors and exceptions logged meanwhile.
        public static List<string> ErrorsLoggedBy (Action action)
        {
            var errors = new List<string> ();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add (text); };
            Application.logMessageReceived += log;
            try {
                action ();
            } finally {
                Application.logMessageReceived -= log;
            }
            return errors;
        }

        public static void Quit ()
        {
            // an autosave under way ends first (the game skips its quit save meanwhile), as it
            // would before a player leaves
            for (int i = 0; i < 300 && Game.Instance && Game.IsSaving; i++) {
                EngineLoop.Step ();
                System.Threading.Thread.Sleep (10);
            }
            EngineLoop.Pause (true);
            EngineLoop.Quit ();
            EngineLoop.Reset ();
        }

        /// <summary>
        /// Lets a save under way on its worker thread end: meanwhile the game doesn't tick work.
        /// </summary>
        public static void Settle ()
        {
            for (int i = 0; i < 1000 && Game.IsSaving; i++) {
                System.Threading.Thread.Sleep (5);
                EngineLoop.Step ();
            }
        }

        /// <summary>
        /// Loads the scene on the current data root, stepped until the game is ready.
        /// </summary>
        public static void Load ()
        {
            EngineLoop.LoadScene (Player.Scene.Roots ());
            StepUntil (() => Game.IsReady, 600);
        }

        // Past maxFrames, frames go on a millisecond apart for up to ten seconds, so that work on a
        // worker thread can end on a busy machine.
        public static void StepUntil (Func<bool> condition, int maxFrames = 300)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew ();
            for (int i = 0; !condition () && (i < maxFrames || clock.Elapsed.TotalSeconds < 10); i++) {
                if (i >= maxFrames) {
                    System.Threading.Thread.Sleep (1);
                }
                EngineLoop.Step ();
            }
            if (!condition ()) {
                throw new TimeoutException ("condition not met within " + maxFrames + " frames");
            }
        }

        /// <summary>
        /// Moves the game's clock on, as the TimeSkip tool does, and lets a few seconds of frames run.
        /// </summary>
        public static void Skip (TimeSpan time)
        {
            Hourglass.AddOffset (time);
            Seconds (2);
        }

        /// <summary>
        /// Steps frames while the given number of game seconds pass.
        /// </summary>
        public static void Seconds (float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end) {
                EngineLoop.AdvanceTime (0.1f);
                EngineLoop.Step ();
            }
        }
    }
}
