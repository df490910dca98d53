using DG.Tweening;
using UnityEngine;

/// <summary> The damsel's isle on the explore map; marked for new once it is teased, until the map shows it. </summary>
public class DamselIsleView : MonoBehaviour
{
    public bool markedForNew;

    public RectTransform rectTransform { get { return transform as RectTransform; } }

    public void AnimateNext()
    {
        markedForNew = false;
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
    }
}
