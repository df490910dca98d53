/*
 * Pans the content rect with one pointer and pinch-zooms it with two, using the pointers tracked
 * in a list. Each begin or end of a drag recaptures the content's scale and position and every
 * pointer's press point. Each gesture is therefore measured from the last change in pointer count.
 */
namespace SellaTra.Test
{

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

public class PinchZoomView : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	/// <summary>
	/// position is the current point in viewport-local space; pressPosition is that point as of the
	/// last rebaseline.
	/// </summary>
	private class PointerData
	{
		public int id;
		public Vector2 pressPosition;
		public Vector2 position;
		public Camera eventCamera;
		public PointerEventData data;
	}

	[SerializeField]
	private RectTransform viewport;
	[SerializeField]
	private RectTransform content;

	[SerializeField]
	private float maxZoom = 2f;

	/// <summary>
	/// Kept in arrival order; a pinch uses only the first two entries.
	/// </summary>
	private List<PointerData> pointers = new List<PointerData>();
	private Vector2 _initialContentPosition;
	private Vector2 _initialContentScale = Vector2.one;

	protected override void Awake()
	{
		// Lets a second finger reach the drag handlers.
		Input.multiTouchEnabled = true;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// A repeated begin for an id drops the old entry first, so the list keeps one entry per
		// pointer id.
		if (pointers.Find(data => data.id == eventData.pointerId) != null)
		{
			this.OnEndDrag(eventData);
		}

		pointers.Add(new PointerData
			{
				id = eventData.pointerId,
				eventCamera = eventData.pressEventCamera,
				data = eventData,
			});

		this.UpdatePointerData();
	}

	public void OnDrag(PointerEventData eventData)
	{
		var pointerData = pointers.Find(data => data.id == eventData.pointerId);

		if (pointerData == null)
		{
			return;
		}

		RectTransformUtility.ScreenPointToLocalPointInRectangle(viewport, eventData.position, pointerData.eventCamera, out pointerData.position);
		this.UpdateDrag();
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		// The remaining pointers are rebaselined, so lifting one finger of a pinch continues as a
		// pan with no jump.
		pointers.RemoveAll(data => data.id == eventData.pointerId);
		this.UpdatePointerData();
	}

	private void UpdatePointerData()
	{
		if (pointers.Count == 0)
		{
			return;
		}

		this._initialContentScale = this.content.localScale;
		this._initialContentPosition = this.content.anchoredPosition;

		foreach (var pointer in pointers)
		{
			Vector2 position;

			// Reads the stored event's current position, so the baseline reflects where each
			// finger is now.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(viewport, pointer.data.position, pointer.eventCamera, out position);
			pointer.position = position;
			pointer.pressPosition = position;
		}
	}

	private void UpdateDrag()
	{
		var count = pointers.Count;

		// Three or more pointers leave the content unchanged.
		if (count == 1)
		{
			var pointer = pointers[0];
			// For example, a start of (0,0), a press at (10,10) and a pointer now at (40,25) place
			// the content at (30,15).
			this.content.anchoredPosition =
				this._initialContentPosition + pointer.position - pointer.pressPosition;
		}
		else if (count == 2)
		{
			var pointerA = pointers[0];
			var pointerB = pointers[1];

			var beforeDistance = Mathf.Max(0f, Vector2.Distance(pointerA.pressPosition, pointerB.pressPosition));
			var afterDistance = Mathf.Max(0f, Vector2.Distance(pointerA.position, pointerB.position));

			// The lowest scale keeps the content covering the viewport on both axes; for example,
			// a 800x600 viewport and 1600x900 content give max(0.5, 0.667) = 0.667.
			var min = Mathf.Max(this.viewport.rect.width / this.content.rect.width, this.viewport.rect.height / this.content.rect.height);
			// Scales from the baseline, e.g. baseline 1 with fingers moving from 100 to 150 apart
			// gives 1.5 before clamping.
			var scale = Mathf.Clamp(this._initialContentScale.x * (afterDistance / beforeDistance), min, this.maxZoom);
			this.content.localScale = new Vector2(scale, scale);
			// Pans by how far the midpoint of the two fingers has moved.
			this.content.anchoredPosition = this._initialContentPosition + ((pointerA.position + pointerB.position) * 0.5f) - ((pointerA.pressPosition + pointerB.pressPosition) * 0.5f);
		}
	}
}

}
