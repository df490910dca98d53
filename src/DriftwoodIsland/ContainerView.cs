/*
 * A view that shows one model: Model holds it, Refresh shows it and Clear drops it.
 */
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
    public class ContainerView<T> : BasicView where T : Base
    {
        protected T model;

        public virtual T Model
        {
            get { return model; }
            set { model = value; }
        }

        protected override void OnEnable()
        {
            if (model != null)
            {
                Refresh();
            }
        }

        protected override void OnDisable()
        {
        }

        public override void Clear()
        {
            model = null;
        }
    }
}
