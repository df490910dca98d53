/*
 * Runs a dialog that stays inactive until Animate is given an unlocked person and a source
 * container. Animate copies the source's position and scale, stores the person and then activates
 * the object. Activation triggers OnEnable, which fills the character view, the title text, the
 * energy bar and the skill bars at zero. A coroutine then moves and scales the container to the
 * serialized targets over about half a second, plays the animation, closes the shop view if it is
 * open, and deactivates the dialog four seconds later. UpdateEnergyBar and UpdateBars start bar
 * transitions when called from outside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DriftwoodIsland.Data;

public class DialogNewCharacterUnlocked : MonoBehaviour
{
    [SerializeField]
    private DriftwoodIsland.CharacterView characterView;
    [SerializeField]
    private DriftwoodIsland.EnergyView energyView;
    [SerializeField]
    private List<DriftwoodIsland.SkillListItem> viewList;

    [SerializeField]
    private RectTransform characterContainer;
    [SerializeField]
    private CanvasGroup personViewCanvasGroup;

    [SerializeField]
    private Vector3 targetPosition;

    [SerializeField]
    private Vector3 targetScale;

    [SerializeField]
    private Animation _animation;

    [SerializeField]
    private TextMeshProUGUI personName;

    private DriftwoodIsland.Data.Person person;

    private Vector2 startSourcePosition;
    private Vector3 startSourceScale;
    /// <summary>
    /// Stored so the coroutine can reactivate the source object after it closes the shop view.
    /// </summary>
    private RectTransform sourceContainer;

    // closed until Animate opens it with a person
    private void Awake()
    {
        if (person == null)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Relies on Animate having set person before it activated the object.
        characterView.Person = person;

        AllBarsToZero();

        personViewCanvasGroup.alpha = 0;

        // A positive id selects the localized string; an id of zero or below falls back to the raw
        // Title or Description text.
        var strTitle = (person.DescriptionInfo.TitleId > 0) ? Localization.Get(person.DescriptionInfo.TitleId) : person.DescriptionInfo.Title;
        var strDescription = (person.DescriptionInfo.DescriptionId > 0) ? Localization.Get(person.DescriptionInfo.DescriptionId) : person.DescriptionInfo.Description;

        // Languages in Localization.Replacables keep the default font, while the others wrap the
        // description in the title_10 font tag.
        if (Localization.Replacables.Contains(Localization.currentCode))
        {
            personName.text = string.Format("{0}\n<size=10><color=#7C1B34FF>{1}</color></size>", strTitle, strDescription);
        }
        else
        {
            personName.text = string.Format("{0}\n<font=\"title_10\"><size=10><color=#7C1B34FF>{1}</color></size></font>", strTitle, strDescription);
        }
        var energy = person.Energy;
        // The old value uses the real max with current 0, so the energy view is given a starting
        // point of empty.
        Change oldEnergy = new Change();
        oldEnergy.min = 0;
        oldEnergy.max = energy.Max;
        oldEnergy.current = 0; // to animate
        energyView.SetEnergy(person.Energy, true);
        energyView.SetOldEnergy(oldEnergy);
    }

    public void Animate(Person unlocked, RectTransform sourceContainer)
    {
        if (unlocked == null)
        {
            return;
        }

        person = unlocked;

        // Position is copied in world space and then read back as anchoredPosition, so the lerp
        // runs in the container's own anchored coordinates.
        characterContainer.position = sourceContainer.position;
        characterContainer.localScale = sourceContainer.localScale;

        startSourcePosition = characterContainer.anchoredPosition;
        startSourceScale = characterContainer.localScale;
        this.sourceContainer = sourceContainer;

        gameObject.SetActive(true);

        StartCoroutine(Animate());
    }

    private IEnumerator Animate()
    {
        float timer = 0;

        while (timer < 1)
        {
            // Doubling deltaTime makes timer reach 1 after about 0.5 s. The last step can pass 1,
            // but Lerp clamps t, so the container ends exactly on the targets.
            timer += Time.deltaTime * 2;

            characterContainer.anchoredPosition = Vector2.Lerp(startSourcePosition, targetPosition, timer);
            characterContainer.localScale = Vector3.Lerp(startSourceScale, targetScale, timer);

            yield return null;
        }

        _animation.Play();

        yield return new WaitForSeconds(1f);

        if (DriftwoodIsland.Game.ShopView.IsOpen())
        {
            DriftwoodIsland.Game.ShopView.Close();

            // The source is shown again only when the shop view was open.
            if (sourceContainer != null && sourceContainer.gameObject != null)
            {
                sourceContainer.gameObject.SetActive(true);
            }
        }

        yield return new WaitForSeconds(4f);

        // This runs about 5.5 s after Animate, and deactivating lets the next Animate call run
        // OnEnable again.
        gameObject.SetActive(false);
    }

    public void UpdateEnergyBar()
    {
        var energy = person.Energy;
        Change oldEnergy = new Change();
        oldEnergy.min = 0;
        oldEnergy.max = energy.Max;
        oldEnergy.current = 0; // to animate
        // The transition runs from current 0 on a 0 to max range up to current max on a Min to max
        // range.
        Change futureEnergy = new Change();
        futureEnergy.min = energy.Min;
        futureEnergy.max = energy.Max;
        futureEnergy.current = energy.Max; // to animate

        energyView.Clear();
        energyView.SetEnergyTransition(oldEnergy, futureEnergy);
    }

    public void UpdateBars(SkillType type)
    {
        foreach (var skillListItem in viewList)
        {
            if (skillListItem.type == type)
            {
                // Only items whose type matches are changed, with the view's own skill and the
                // values 1 and 0.
                skillListItem.view.ChangePull(skillListItem.view.Skill, 1, 0);
            }
        }
    }

    public void AllBarsToZero()
    {
        foreach (var skillListItem in viewList)
        {
            DriftwoodIsland.Data.Skill skillData = null;
            // If several skills share the type, the last one wins; if none matches, Change
            // receives null.
            foreach (var skill in person.Skills)
            {
                if (skill.Type == skillListItem.type)
                {
                    skillData = skill;
                }
            }
            skillListItem.view.Clear();
            skillListItem.view.Change(skillData, 0, 0);
            skillListItem.view.SetFutureAmount(0, 0, true);
        }
    }
}
