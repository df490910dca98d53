/*
 * A dialog whose accept button hides it and asks the Playfab connection to load the game. From
 * OnShowStart to OnHideEnd, the connection's IsSwitching flag is set. Its text joins the
 * descriptionId text, the recover text and a warning, and is rebuilt whenever the language
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class RecoveryView : DialogView {
	
	public static RecoveryView instance = null;
	public TextMeshProUGUI description;
	[SerializeField] private Button acceptButton;
	public int descriptionId = FOUND_DEVICE_GAME;

	public const int FOUND_FB_GAME = 333;
	public const int FOUND_DEVICE_GAME = 334;
	public const int RECOVER_TEXT = 335;
	public const int WARNING_TEXT = 336;

	override protected void Awake() {
		instance = this;
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		// Removing the listener before adding it keeps a single listener if Start runs again; the
		// button's listener is handled the same way.
		Localization.OnUpdate.RemoveListener(UpdateTexts);
		Localization.OnUpdate.AddListener(UpdateTexts);
		UpdateTexts();
		acceptButton.onClick.RemoveListener(OnAccept);
		acceptButton.onClick.AddListener(OnAccept);
	}

	// The player takes the cloud save: it is loaded in place of the game on this device.
	public void OnAccept() {
		Hide();
		PlayfabConnection pfc = SocialManager.GetConnection<PlayfabConnection>();
		if (pfc != null)
			pfc.LoadGame();
	}

	void UpdateTexts()
	{
		description.text = Localization.Get(descriptionId) + " " + Localization.Get(RECOVER_TEXT) + "\n\n" + Localization.Get(WARNING_TEXT);
	}

	public override void Show() {
		OnShowStart();
		var t = transform as RectTransform;
		// DOKill stops any running tween. The height then grows from 62 to 260 over half a second
		// with an overshooting ease, and OnShowEnd is called once the tween ends.
		t.DOKill();
		t.sizeDelta = new Vector2(t.sizeDelta.x, 62);
		t.DOSizeDelta(new Vector2(t.sizeDelta.x, 260), 0.5f).SetEase(Ease.OutBack).OnComplete(OnShowEnd);
	}

	override protected void OnShowStart() {
		PlayfabConnection pfc = SocialManager.GetConnection<PlayfabConnection>();
		if (pfc != null)
			pfc.IsSwitching = true;
		// The text is rebuilt on each show, so a descriptionId set before Show takes effect.
		UpdateTexts();
		base.OnShowStart();
	}
	override protected void OnShowEnd() {
		base.OnShowEnd();
	}
	override protected void OnHideStart() {
		base.OnHideStart();
	}
	override protected void OnHideEnd() {
		base.OnHideEnd();
		// Clears the IsSwitching flag that OnShowStart set, once the hide has finished.
		PlayfabConnection pfc = SocialManager.GetConnection<PlayfabConnection>();
		if (pfc != null)
			pfc.IsSwitching = false;
	}
	protected override void OnDestroy() {
		// The listener comes off the static event so that it does not outlive the view.
		Localization.OnUpdate.RemoveListener(UpdateTexts);
		base.OnDestroy();
	}
}
