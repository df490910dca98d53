namespace TinkerIsland.Game.Utils
{
    /// <summary>
    /// A view the Pooler hands out; Destroy gives it back to its pool.
    /// </summary>
    public class Poolable : BaseBehaviour
    {
        public string poolId;

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual void Destroy()
        {
            Pooler.Despawn(this);
        }
    }
}
