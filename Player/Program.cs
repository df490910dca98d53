using System;
using System.Threading;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The start: does Unity's part for the game and no more. Loads the scene, runs the frame loop
    /// until Ctrl+C, then pauses and quits the game so that it saves.
    /// </summary>
    public static class Program
    {
        public static void Main ()
        {
            EngineLoop.LoadScene (Scene.Roots ());

            using (CancellationTokenSource stop = new CancellationTokenSource ()) {
                Console.CancelKeyPress += (sender, e) => {
                    e.Cancel = true;
                    stop.Cancel ();
                };
                EngineLoop.Run (stop.Token);
            }

            EngineLoop.Pause (true);
            EngineLoop.Quit ();
        }
    }
}
