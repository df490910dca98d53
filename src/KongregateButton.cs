/*
 * Drives the Kongregate login button. Start looks up the connection and, only when it exists and
 * is enabled, wires the click and connection updates. Language changes always refresh the label.
 * OnUpdate picks the label from the connection state and, the first time it sees a logged-in user,
 * grants a one-time gem reward. OnDestroy removes these listeners.
 */
using DriftwoodIsland;
using DriftwoodIsland.Data;
using static DriftwoodIsland.Game;
using DriftwoodIsland.Logic;
using UnityEngine;
using UnityEngine.UI;

public class KongregateButton : UnityEngine.EventSystems.UIBehaviour
{
	[SerializeField] private Button button;
	[SerializeField] private TMPro.TextMeshProUGUI text;
	[SerializeField] private RectTransform reward;

	private KongregateConnection connection;

	protected override void Start()
	{
		// Get the connection.
		this.connection = SocialManager.GetConnection<KongregateConnection>();

		// A missing or disabled connection leaves the button unclickable, but the label is still
		// set below.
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
		this.button.onClick.RemoveAllListeners();
		Localization.OnUpdate.RemoveListener(this.OnUpdate);
	}

	private void OnClick()
	{
		// Connect or show UI.
		if (this.connection)
		{
			// Connect.
			this.connection.Connect();
		}
	}

	private void OnUpdate()
	{
		// Disable or update the text.
		if (this.connection == null || !this.connection.isEnabled)
			this.text.text = Localization.Get(108);
		else
		{
			// Update text based on connection status.
			if (!this.connection.IsConnected || !this.connection.IsLoggedIn)
				this.text.text = Localization.Get(106);
			else
			{
				this.text.text = Localization.Get(107);

				// The flag is set before the grant, so later OnUpdate calls from language or
				// connection changes never pay the reward twice.
				if (!Collection.World.HasKongregateReward)
				{
					Collection.World.HasKongregateReward = true;
					ItemModifier itemModifier = new ItemModifier();
					itemModifier.Item = Collection.GetObject<Resource>("resource_gem");
					// This 25 matches the count formatted into the toast below.
					itemModifier.Current = 25f;
					itemModifier.Item.Change(itemModifier.Add(), ResourceChangeType.Gain);

					if(itemModifier.Item.IsLocked()) 
						itemModifier.Item.Unlock();

					ResourcesView.Refresh();

					ToastView.AddToastMessage(string.Format(Localization.Get(212),25), 2.5f);
				}
					
				
				// The reward marker is hidden only while logged in; in other states it keeps
				// whatever state it had.
				reward.gameObject.SetActive(false);
			}
		}
	}
}
