/*
 * Displays one reward as an icon and an amount. Instances come from the "views" pool, so Remove
 * despawns rather than destroys them.
 */
using UnityEngine;
using TMPro;
using PathologicalGames;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RewardItem : UIBehaviour {
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Image icon;
    
    public RectTransform AnimationTarget {
        get {
            return icon.rectTransform;
        }
    }

    public void SetAmount(Sprite sprite, int amount) {
        icon.sprite = sprite;
        // Sizes the icon to the sprite's rect so it appears at its native pixel size.
        icon.rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        text.text = amount.ToString();
    }

    public void Remove() {
        PoolManager.Pools["views"].Despawn(transform);
    }
}
