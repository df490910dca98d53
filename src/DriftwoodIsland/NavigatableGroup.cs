/*
 * A browsable list of models: Reload supplies them, Filter keeps the visible ones and one of those
 * is current. Moving left or right, or a Load that loses the current model, raises OnChange and
 * OnSelected. AfterUpdate runs after each Load; its default keeps the selection in range.
 */
using System;
using System.Collections.Generic;
using DriftwoodIsland.Data;
using UnityEngine.Events;

namespace DriftwoodIsland
{
    public class NavigatableGroup<T> where T : Base
    {
        public UnityEvent<T> OnSelected = new UnityEvent<T>();
        public UnityEvent<GroupChange<T>> OnChange = new UnityEvent<GroupChange<T>>();

        public Func<T, bool> Filter;
        public Func<List<T>> Reload;
        public Action AfterUpdate;

        private List<T> visibleModels = new List<T>();
        private int currentIndex = -1;
        private T currentModel;

        public NavigatableGroup()
        {
            AfterUpdate = KeepSelection;
        }

        // A copy: work done on the models may reload the group.
        public List<T> VisibleModels { get { return new List<T>(visibleModels); } }

        public int Count { get { return visibleModels.Count; } }

        public int CurrentIndex { get { return currentIndex; } }

        public T CurrentModel { get { return currentModel; } }

        public T Get(int index)
        {
            return index >= 0 && index < visibleModels.Count ? visibleModels[index] : null;
        }

        public void Load()
        {
            List<T> models = Reload != null ? Reload() : null;
            visibleModels.Clear();
            if (models != null)
            {
                foreach (T model in models)
                {
                    if (model != null && (Filter == null || Filter(model)))
                    {
                        visibleModels.Add(model);
                    }
                }
            }

            if (AfterUpdate != null)
            {
                AfterUpdate();
            }
        }

        public void Select(T model)
        {
            int index = visibleModels.IndexOf(model);
            if (index >= 0)
            {
                SetIndex(index);
            }
        }

        public void NavigateLeft()
        {
            SetIndex(Math.Max(currentIndex - 1, 0));
        }

        public void NavigateRight()
        {
            SetIndex(Math.Min(currentIndex + 1, visibleModels.Count - 1));
        }

        // The current model stays current while visible; else the one now at its place is.
        private void KeepSelection()
        {
            int index = currentModel == null ? -1 : visibleModels.IndexOf(currentModel);
            SetIndex(index >= 0 ? index : Math.Min(Math.Max(currentIndex, 0), visibleModels.Count - 1));
        }

        private void SetIndex(int index)
        {
            T previous = currentModel;
            currentIndex = index;
            currentModel = Get(index);
            if (previous != currentModel)
            {
                OnChange.Invoke(new GroupChange<T>(previous, currentModel));
                OnSelected.Invoke(currentModel);
            }
        }
    }
}
