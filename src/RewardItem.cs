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

    public void SetAmount(Sprite ICON, int AMOUNT) {
        icon.sprite = ICON;
        icon.rectTransform.sizeDelta = new Vector2(ICON.rect.width, ICON.rect.height);
        text.text = AMOUNT.ToString();
    }

    public void Remove() {
        PoolManager.Pools["views"].Despawn(transform);
    }
}
