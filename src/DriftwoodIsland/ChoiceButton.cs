/*
 * A UI choice button that, while active, gives press feedback and forwards pointer down, up and
 * click events to optional callbacks. Its sprites and height come from a template looked up in
 * ChoiceTemplates by type and size, and its label colours come from ColorTemplates through that
 * template. Each setter re-applies only its own part: text, template or active state. Refresh
 * re-applies all three, template first, so the active sprite and the text colours come from the
 * current template.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace DriftwoodIsland{
	public class ChoiceButton : BasicView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler {

		/// <summary>
		/// Owning code assigns these directly; they are invoked only while the button is active,
		/// and Clear sets all three back to null.
		/// </summary>
		internal UnityAction<PointerEventData> onDown;
		internal UnityAction<PointerEventData> onUp;
		internal UnityAction<PointerEventData> onClick;

		private string normalString;
		private string shadowString;

		[Header("View")]
		[SerializeField]
		private RectTransform container;

		[SerializeField]
		private CanvasGroup canvasGroup;

		[SerializeField]
		protected TextMeshProUGUI normalText;

		[SerializeField]
		protected TextMeshProUGUI shadowText;

		[SerializeField]
		protected Image image;

		/// <summary>
		/// Both are cached in Awake and may be null: the cast gives null on a plain Transform and
		/// the LayoutElement is optional, so UpdateTemplate checks each before use.
		/// </summary>
		private LayoutElement layoutElement;
		private RectTransform rectTransform;

		[Header("Type And Size")]
		[SerializeField]
		protected ChoiceSize size;

		[SerializeField]
		protected ChoiceType type;

		[SerializeField]
		private bool active = true;

		private ChoiceTemplate template;

		public string NormalString{
			get{
				return normalString;
			}
			set{
				normalString = value;
				UpdateText();
			}
		}

		public string ShadowString{
			get{
				return shadowString;
			}
			set{
				shadowString = value;
				UpdateText();
			}
		}

		public ChoiceSize Size{
			get{
				return size;
			}
			set{
				size = value;
				UpdateTemplate();
			}
		}

		public ChoiceType Type{
			get{
				return type;
			}
			set{
				type = value;
				UpdateTemplate();
			}
		}

		public bool Active{
			get{
				return active;
			}
			set{
				active = value;
				UpdateActive();
			}
		}

		/// <summary>
		/// Press feedback shifts the content one unit down, dims it to 0.9 alpha and shows the
		/// template's pressed sprite as an override; OnPointerUp undoes all three.
		/// </summary>
		public void OnPointerDown (PointerEventData eventData){
			if (active) {
				container.anchoredPosition = new Vector2 (0, -1);
				canvasGroup.alpha = 0.9f;
				image.overrideSprite = template.pressedSprite;
				if (onDown != null) {
					onDown (eventData);
				}
			}
		}

		public void OnPointerUp (PointerEventData eventData){
			if (active) {
				container.anchoredPosition = new Vector2 (0, 0);
				canvasGroup.alpha = 1f;
				image.overrideSprite = null;
				if (onUp != null) {
					onUp (eventData);
				}
			}
		}

		public void OnPointerClick (PointerEventData eventData){
			if (active) {
				if (onClick != null) {
					onClick (eventData);
				}
			}
		}
		#region Implementation of BasicView

		protected override void Awake (){
			rectTransform = transform as RectTransform;
			layoutElement = GetComponent<LayoutElement>();
		}

		public override void Init(){
			base.Init ();
			image.overrideSprite = null;
		}

		public override void Refresh(){
			base.Refresh ();
			UpdateTemplate ();
			UpdateActive ();
			UpdateText ();
		}

		/// <summary>
		/// When the looked-up template equals the one already applied, it returns early and skips
		/// resizing and recolouring. Otherwise it sets the base sprite and height but keeps the
		/// width, e.g. sizeDelta (200, 40) with template height 60 becomes (200, 60).
		/// </summary>
		private void UpdateTemplate(){
			ChoiceTemplate newTemplate = ChoiceTemplates.GetTemplate (type, size);
			if (newTemplate != template) {
				template = newTemplate;
			} else {
				return;
			}
			if (image.sprite != template.normalSprite) {
				image.sprite = template.normalSprite;
			} 

			if (layoutElement) {
				layoutElement.minHeight = template.height;
			}
			if (rectTransform) {
				rectTransform.sizeDelta = new Vector2 (rectTransform.sizeDelta.x, template.height);
			}
			UpdateText ();
		}

		/// <summary>
		/// Colours and strings are written only when they differ from what the label already shows,
		/// and a missing label is skipped.
		/// </summary>
		private void UpdateText(){

			Color fill = ColorTemplates.GetTemplate (template.fill).color;
			Color shadow = ColorTemplates.GetTemplate (template.shadow).color;

			if (normalText && normalText.color != fill) {
				normalText.color = fill;
			}
			if (shadowText && shadowText.color != shadow) {
				shadowText.color = shadow;
			}

			if (normalText && normalText.text != normalString) {
				normalText.text = normalString;
			}
			if (shadowText && shadowText.text != shadowString) {
				shadowText.text = shadowString;
			}
		}

		private void UpdateActive(){
			image.overrideSprite = null;
			if (!active) {
				image.overrideSprite = template.inactiveSprite;
				canvasGroup.alpha = 0.5f;
			} else {
				image.overrideSprite = template.normalSprite;
				canvasGroup.alpha = 1;
			}
		}
		#endregion

		#region Overrides of BasicView

		/// <summary>
		/// Resets the button for reuse by dropping every callback and emptying both strings and
		/// labels; template and active state are left as they are.
		/// </summary>
		public override void Clear ()
		{
			base.Clear ();
			onUp = null;
			onDown = null;
			onClick = null;
			normalText.text = normalString =string.Empty;
			shadowText.text = shadowString = string.Empty;
		}

		#endregion
	}
}
