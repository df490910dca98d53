/*
 * A friend's island: it shows the friend's name and picture while the friend is connected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class FriendItemView : ExploreView
    {
        [SerializeField]
        protected RawImage picture;

        /// <summary>
        /// Set through Connection, which refreshes at once; Clear sets it back to null.
        /// </summary>
        protected FriendConnection connection;

        public FriendConnection Connection
        {
            get { return connection; }
            set
            {
                connection = value;
                Refresh();
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            // Title and picture come from the connection only while one is set; with none, only
            // the base refresh runs.
            if (connection != null)
            {
                title.text = connection.name;
                picture.texture = connection.image;
            }
        }

        public override void Clear()
        {
            base.Clear();
            // Dropped after the base clear, so a later Refresh won't show the old friend's name or
            // picture.
            connection = null;
        }
    }
}
