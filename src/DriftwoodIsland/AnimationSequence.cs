/*
 * Runs the game's view steps one after another: a job queues refreshes, selections and waits, and
 * they play in order on the Game object. AnimateIcon flies a few copies of an icon from one view
 * to another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DriftwoodIsland
{
    public static class AnimationSequence
    {
        /// <summary>
        /// Holds the steps still waiting to run; Run takes them one at a time, so each step starts
        /// only after the previous one finishes.
        /// </summary>
        private static readonly Queue<IEnumerator> queue = new Queue<IEnumerator>();
        private static bool running;
        /// <summary>
        /// This is the Game whose coroutine drives Run; Unity's destroyed-object check on it lets
        /// Add notice when that object is gone.
        /// </summary>
        private static Game owner;

        public static void Add(IEnumerator step)
        {
            if (step == null)
            {
                return;
            }

            // the game that ran the sequence is gone (the scene unloaded): start afresh
            if (running && !owner)
            {
                queue.Clear();
                running = false;
            }

            queue.Enqueue(step);
            // With no Game yet, the step stays queued and starts with the first Add made once a
            // Game exists.
            if (!running && Game.Instance != null)
            {
                running = true;
                owner = Game.Instance;
                Game.Instance.StartCoroutine(Run());
            }
        }

        public static void Wait(float seconds)
        {
            Add(Delay(seconds));
        }

        public static void AnimateIcon(Base obj, RectTransform from, RectTransform to, int max = 5, float delay = 0f, float duration = 0f, bool loop = false)
        {
            Add(Fly(Collection.GetIcon(obj), from, to, max, delay, duration));
        }

        public static void AnimateIcon(string iconId, RectTransform from, RectTransform to, int max = 5, float delay = 0f, float duration = 0f, bool loop = false)
        {
            Add(Fly(Collection.GetIcon(iconId), from, to, max, delay, duration));
        }

        private static IEnumerator Run()
        {
            while (queue.Count > 0)
            {
                IEnumerator step = queue.Dequeue();
                // The step is advanced by hand, so an exception inside it is logged and only that
                // step is dropped while the queue goes on.
                while (true)
                {
                    object current;
                    try
                    {
                        if (!step.MoveNext())
                        {
                            break;
                        }
                        current = step.Current;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        break;
                    }
                    // The yield sits outside the try because C# forbids yield return inside a try
                    // block that has a catch clause.
                    yield return current;
                }
            }
            // Adds made while a step runs join the same queue and are picked up by the while loop
            // before running is cleared.
            running = false;
        }

        private static IEnumerator Delay(float seconds)
        {
            yield return new WaitForSeconds(seconds);
        }

        // The icons fly on their own; the sequence waits only for their start.
        private static IEnumerator Fly(Sprite sprite, RectTransform from, RectTransform to, int max, float delay, float duration)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            // If either end is missing after the delay, the step ends with nothing flown.
            if (from == null || to == null)
            {
                yield break;
            }

            // At least one icon flies, even when max is 0 or less. With max 5, five icons fly,
            // each starting 0.1 s after the last, so the fifth leaves 0.4 s in.
            for (int i = 0; i < Mathf.Max(max, 1); i++)
            {
                Image icon = new GameObject("icon").AddComponent<Image>();
                icon.sprite = sprite;
                icon.transform.SetParent(to.parent, false);
                icon.transform.position = from.position;
                // Each flight lasts at least 0.5 s, so the default duration of 0 becomes 0.5, and
                // the icon destroys itself on arrival.
                icon.transform.DOMove(to.position, Mathf.Max(duration, 0.5f)).SetDelay(i * 0.1f).OnComplete(() => Object.Destroy(icon.gameObject));
            }
        }
    }
}
