/*
 * Shows a logbook entry with text, an optional picture or pooled character figure, and a 40-pixel
 * location icon. SetData fills the text and picture, then calls UpdateIcon. UpdateIcon hides the
 * icon when the previous item, set through SetPrevious, shows the same location, so a run of such
 * entries shows it once. Explore icons are cut from the view's shared texture map by slot
 * position, while other locations use their sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using DriftwoodIsland.Data;
using PathologicalGames;

namespace DriftwoodIsland
{
	public class LogbookViewItemLocation : LogbookViewItem
	{
		[SerializeField] private LayoutGroup layout;
		[SerializeField] private RectTransform icon;
		[SerializeField] private RawImage iconImage;
		[SerializeField] private TextMeshProUGUI text;
		[SerializeField] private Image image;

		private CharacterView character;
		private LogbookViewItemLocation previousItem;
		
		public LogbookViewItemLocation() : base() {}

		public void SetPrevious(LogbookViewItemLocation PREVIOUS_ITEM)
		{
			previousItem = PREVIOUS_ITEM;
		}
		
		public override void SetData(LogbookView VIEW, LogbookData DATA)
		{
			base.SetData(VIEW, DATA);
			text.text = data.text;
			text.fontSize = Game.viewScaleCorrection * 8f;

			if (data.imageId != null)
			{
				image.gameObject.SetActive(true);
				var sprite = Collection.GetIcon<string>(data.imageId, Collection.IconType.Id);
				if (sprite != null)
				{
					image.enabled = true;
					image.overrideSprite = sprite;
					var layout = image.GetComponent<LayoutElement>();
					// The image keeps at least the sprite's pixel width and height; a preferred
					// height of -1 leaves the height to the layout.
					layout.minWidth = layout.preferredWidth = image.overrideSprite.rect.width;
					layout.minHeight = image.overrideSprite.rect.height;
					layout.preferredHeight = -1;
				}
				else
				{
					image.enabled = false;
				}
			}
			else if (data.personId != null)
			{
				image.gameObject.SetActive(true);
				// The image is hidden but stays active as the parent and layout holder of the
				// character, which is anchored at its bottom centre and sized from the character's
				// own layout element.
				image.enabled = false;
				character = PoolManager.Pools["views"].Spawn("CharacterView", image.transform).GetComponent<CharacterView>();
				character.Init();
				character.Person = Collection.GetObject<Person>(data.personId);
				var t = character.transform as RectTransform;
				t.localScale = Vector3.one;
				t.anchorMin = t.anchorMax = new Vector2(0.5f, 0f);
				t.anchoredPosition = Vector2.zero;
				var layout = image.GetComponent<LayoutElement>();
				layout.minWidth = layout.preferredWidth = character.layoutElement.preferredWidth;
				layout.minHeight = layout.preferredHeight = character.layoutElement.preferredHeight;
			}
			else
			{
				image.gameObject.SetActive(false);
			}
			
			UpdateIcon();
		}
		
		protected override void ShowAnimate(float DELAY)
		{
			float time = 0.4f;
			float delay = DELAY;
			icon.anchoredPosition = new Vector2(-50f, icon.anchoredPosition.y);
			icon.DOAnchorPos(new Vector2(0, icon.anchoredPosition.y), time * 0.6f).SetDelay(delay).SetEase(Ease.OutBack).OnStart(view.OnShowAnimationStart).OnComplete(OnShow);

			// Mirrors the choice entry: a view 300 wide starts the padding at left 301 and right
			// -263, so the row slides in from the left to left 38 and right 0.
			var coinOffset = Mathf.CeilToInt((view.transform as RectTransform).rect.width) + 1;
			layout.padding = new RectOffset(coinOffset, -coinOffset + 38, 0, 0);
			showTween = DOTween.To(() => layout.padding, R => layout.padding = R, new RectOffset(38, 0, 0, 0), time).SetDelay(delay).SetEase(Ease.OutBack);
		}

		public void UpdateIcon()
		{
			icon.gameObject.SetActive(false);
			if (data.location == null) return;
			// The icon is built when there is no previous item or the previous item shows a
			// different location; otherwise it stays hidden.
			if (previousItem == null || !previousItem.IsSameIcon(this))
			{
				var explore = data.location as Explore;
				if (explore is PirateExplore)
				{
					explore = null;
					// The replacement build is written into the data, so later IsSameIcon checks
					// compare against the build.
					data.location = Collection.GetObject<Build>("build_flag_collection");
				}
				if (explore is HuntExplore)
				{
					explore = null;
					data.location = Collection.GetObject<Build>("build_collection");
				}
				if (explore != null)
				{
					iconImage.rectTransform.sizeDelta = new Vector2(40f, 40f);
					var rectSize = iconImage.rectTransform.sizeDelta;
					var width = view.textureMap.width;
					var height = view.textureMap.height;
					
					var slot = explore.GetSlotBySlotId();
					if (slot != null)
					{
						iconImage.texture = view.textureMap;
						// The UV rectangle covers a 40 by 40 pixel patch of the map, with U
						// starting at the ceiled slot X over the map width and V at 1 plus the
						// ceiled slot Y less 40, over the map height. If the slot is missing, the
						// icon stays hidden.
						iconImage.uvRect = new Rect(Mathf.Ceil(slot.PosX) / width, 1f + Mathf.Ceil(slot.PosY - rectSize.y) / height, rectSize.x / width, rectSize.y / height);
						icon.gameObject.SetActive(true);	
					}
				}
				else
				{
					var sprite = Collection.GetIcon<Location>(data.location, Collection.IconType.Id);
					if (sprite == null) return;
					iconImage.texture = sprite.texture;
					var uv = sprite.textureRect;
					// Fits the sprite's aspect into 40 pixels on its longer side: an 80 by 40
					// sprite gets 40 by 20.
					if (uv.width > uv.height)
					{
						iconImage.rectTransform.sizeDelta = new Vector2(40f, 40f * uv.height / uv.width);
					}
					else
					{
						iconImage.rectTransform.sizeDelta = new Vector2(40f * uv.width / uv.height, 40f);
					}
					// textureRect is in pixels while uvRect takes fractions of the texture, hence
					// the division by texture size.
					uv.x /= sprite.texture.width;
					uv.y /= sprite.texture.height;
					uv.width /= sprite.texture.width;
					uv.height /= sprite.texture.height;
					iconImage.uvRect = uv;
					icon.gameObject.SetActive(true);	
				}
			}
		}

		public virtual bool IsSameIcon(LogbookViewItemLocation ITEM)
		{
			// A null location never matches, so an item without a location never hides the next
			// item's icon.
			if (data.location != null && data.location == ITEM.data.location)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the character to the pool, or destroys it if there is no pool, and drops the
		/// icon tweens and texture reference.
		/// </summary>
		public override void Destroy()
		{
			PathologicalGames.SpawnPool pool = null;
			PoolManager.Pools.TryGetValue("views", out pool);
			if (character != null)
			{
				character.Clear();
				if (pool != null)
				{
					pool.Despawn(character.transform);
				}
				else
				{
					GameObject.Destroy(character.gameObject);
				}
				character = null;
			}
			if (icon != null)
			{
				icon.DOKill();
			}
			if (iconImage != null)
			{
				iconImage.texture = null;
			}
			base.Destroy();
		}
	}
}
