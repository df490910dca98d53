using UnityEngine;
using UnityEngine.UI;

public class GamecenterButton : UnityEngine.EventSystems.UIBehaviour
{
		[SerializeField] private Button button;
		[SerializeField] private TMPro.TextMeshProUGUI text;

		private GamecenterConnection connection;

		protected override void Start()
		{
			// Disable button for now.
			this.gameObject.SetActive(false);
		}

		protected override void OnDestroy()
		{
			// Prevent multiple destroy calls.
			this.connection = null;

			// Remove the listeners.
			Localization.OnUpdate.RemoveListener(this.OnUpdate);
			this.button.onClick.RemoveAllListeners();
		}

		private void OnClick()
		{
			// Connect or show UI.
			if (this.connection)
			{
				// Connect.
				if (!this.connection.IsLoggedIn)
					this.connection.Connect();

				// Show UI.
				else
					UnityEngine.Social.ShowAchievementsUI();
			}
		}

		private void OnUpdate()
		{
			// Disable or update the text.
			if (this.connection == null || !this.connection.isEnabled)
				this.text.text = Localization.Get(117);
			else
			{
				// Update text based on connection status.
				if (!this.connection.IsConnected || !this.connection.IsLoggedIn)
					this.text.text = Localization.Get(115);
				else
					this.text.text = Localization.Get(116);
			}
		}
}
