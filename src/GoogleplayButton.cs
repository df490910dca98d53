using UnityEngine;
using UnityEngine.UI;

public class GoogleplayButton : UnityEngine.EventSystems.UIBehaviour
{
	[SerializeField] private Button button;
	[SerializeField] private TMPro.TextMeshProUGUI text;
	[SerializeField] private Button buttonUI;

	private GoogleplayConnection connection;

	protected override void Start()
	{
		// Get the connection.
		this.connection = SocialManager.GetConnection<GoogleplayConnection>();

		if (this.connection == null || !this.connection.isEnabled)
			this.button.enabled = false;
		else
			// Listen to the connection's update event.
			this.connection.OnUpdate.AddListener(this.OnUpdate);

		// Listen for language changes.
		Localization.OnUpdate.AddListener(this.OnUpdate);

		// Initial update.
		this.OnUpdate();
	}

	protected override void OnDestroy()
	{
		// Remove the listeners.
		if (this.connection != null)
			this.connection.OnUpdate.RemoveListener(this.OnUpdate);

		// Prevent multiple destroy calls.
		this.connection = null;

		Localization.OnUpdate.RemoveListener(this.OnUpdate);
	}
	public void OnClick()
	{
		// Connect or log out.
		if (this.connection)
		{
			// Connect.
			if (!this.connection.IsLoggedIn)
				this.connection.Connect();

			// Log out.
			else
				this.connection.Logout();
		}
	}

	private void OnUpdate()
	{
		// Disable or update the text.
		if (this.connection == null || !this.connection.isEnabled)
		{
			text.text = Localization.Get(114);
			this.buttonUI.gameObject.SetActive(false);
		}
		else
		{
			// Update text based on connection status.
			if (!this.connection.IsConnected || !this.connection.IsLoggedIn)
			{
				this.text.text = Localization.Get(112);
				this.buttonUI.gameObject.SetActive(false);
			}
			else
			{
				this.text.text = Localization.Get(630);
				this.buttonUI.gameObject.SetActive(true);
			}
		}
	}
	public void ShowUI()
	{
		if (this.connection != null)
			this.connection.ShowUI();
	}
}
