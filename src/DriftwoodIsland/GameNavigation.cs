/*
 * The back stack of open dialogs, popups and dials. Back pops the top one (or a named one) and
 * tells onBack, whose listeners close it; onBack with null means nothing was open. A listener that
 * refuses to close calls Blocked, which puts the object back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DriftwoodIsland
{
    public class GameNavigation
    {
        private static readonly GameNavigation instance = new GameNavigation();
        public static GameNavigation Instance { get { return instance; } }

        public UnityEvent<GameObject> onBack = new UnityEvent<GameObject>();

        private readonly List<GameObject> stack = new List<GameObject>();
        private readonly HashSet<GameObject> animating = new HashSet<GameObject>();
        private GameObject last;

        public int Count
        {
            get
            {
                stack.RemoveAll(view => !view);
                return stack.Count;
            }
        }

        public void Add(GameObject view)
        {
            if (view != null && !stack.Contains(view))
            {
                stack.Add(view);
            }
        }

        public void Remove(GameObject view)
        {
            stack.Remove(view);
            animating.Remove(view);
        }

        public void Back()
        {
            Back(Count > 0 ? stack[stack.Count - 1] : null);
        }

        public void Back(GameObject view)
        {
            if (view != null)
            {
                stack.Remove(view);
            }
            last = view;
            onBack.Invoke(view);
        }

        public void Blocked()
        {
            Add(last);
        }

        // The main screen is in use: no dialog, popup or dial is open.
        public bool IsInUse()
        {
            return Count == 0;
        }

        // The main screen may animate its hints: nothing opens or closes.
        public bool IsAnimating()
        {
            animating.RemoveWhere(view => !view);
            return animating.Count == 0;
        }

        // Dialogs and dials mark themselves while they open or close.
        public void SetAnimating(GameObject view, bool value)
        {
            if (value)
            {
                animating.Add(view);
            }
            else
            {
                animating.Remove(view);
            }
        }
    }
}
