using UnityEngine;
using UnityEngine.UI;

public class FacebookButton : UnityEngine.EventSystems.UIBehaviour
{
	[SerializeField] private Button button;
	[SerializeField] private TMPro.TextMeshProUGUI text;
	[SerializeField] private GameObject ButtonDisconnect;

	private FacebookConnection connection;

	protected override void Start()
	{
		// Get the connection.
		this.connection = SocialManager.GetConnection<FacebookConnection>();

		if (this.connection == null || !this.connection.isEnabled)
			this.button.enabled = false;
		else
		{
			// Listen to the connection's update event.
			this.button.onClick.AddListener(this.OnClick);
			this.connection.OnUpdate.AddListener(this.OnUpdate);
		}

		// Listen for language changes.
		Localization.OnUpdate.AddListener(this.OnUpdate);

		// Initial update.
		this.OnUpdate();
	}

	protected override void OnDestroy()
	{
		if (this.connection != null)
			this.connection.OnUpdate.RemoveListener(this.OnUpdate);

		// Prevent multiple destroy calls.
		this.connection = null;

		// Remove the listeners.
		Localization.OnUpdate.RemoveListener(this.OnUpdate);
		this.button.onClick.RemoveAllListeners();
	}
	public void OnDisconnectClick() 
	{
		if (this.connection)
		{
			this.connection.Logout();
		}
	}

	private void OnClick()
	{
		// Connect or show UI.
		if (this.connection)
		{
			// Connect.
			if (!this.connection.IsLoggedIn)
			{
				this.connection.Connect();
			}

			// Show UI.
			else
			{
				this.connection.InviteFriends();
			}
		}
	}

	private void OnUpdate()
	{
		ButtonDisconnect.SetActive(false);

		// Disable or update the text.
		if (this.connection == null || !this.connection.isEnabled)
			this.text.text = Localization.Get(111);
		else
		{
			// Update text based on connection status.
			if (!this.connection.IsConnected || !this.connection.IsLoggedIn)
			{
				this.text.text = Localization.Get(109);
				ButtonDisconnect.SetActive(false);
			}
			else
			{
				this.text.text = Localization.Get(137);
				ButtonDisconnect.SetActive(true);
			}
		}
	}
}
