/*
 * Generic base for the managers of one kind of location: when Work reports a finished assignment
 * at a location of type T with people on it, the manager runs three stages through the static
 * events OnBeforeWork, OnDuringWork and OnAfterWork. BeforeWork hands each of the location's
 * stories to Collection and ends the chain there; a location without stories goes on to
 * DuringWork, which raises OnAfterWork. AfterWork uses charges, recalculates people, triggers
 * wants, sends people out of energy to rehab and drops those whose charges are spent. Subclasses
 * override the stages and call base to keep the chain going.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using DriftwoodIsland;

public partial class LocationManager<T> : MonoBehaviour where T : Location
{
    /// <summary>
    /// Static fields belong to each closed generic type, so LocationManager&lt;Rehab&gt; has its
    /// own Instance and events; the last manager of a type to wake overwrites Instance.
    /// </summary>
    public static LocationManager<T> Instance;
    public static WorkEvent<T, List<Person>> OnBeforeWork = new WorkEvent<T, List<Person>>();
    public static WorkEvent<T, List<Person>> OnDuringWork = new WorkEvent<T, List<Person>>();
    public static WorkEvent<T, List<Person>> OnAfterWork = new WorkEvent<T, List<Person>>();

    protected virtual void Awake()
    {
        Instance = this;

        Work.OnAssignmentComplete.AddListener(OnAssignmentComplete);

        OnBeforeWork.AddListener(BeforeWork);
        OnDuringWork.AddListener(DuringWork);
        OnAfterWork.AddListener(AfterWork);
    }

    protected virtual void Start()
    {
    }

    // The events are static: a manager destroyed with its scene stops listening.
    protected virtual void OnDestroy()
    {
        Work.OnAssignmentComplete.RemoveListener(OnAssignmentComplete);

        OnBeforeWork.RemoveListener(BeforeWork);
        OnDuringWork.RemoveListener(DuringWork);
        OnAfterWork.RemoveListener(AfterWork);
    }

    protected virtual void OnAssignmentComplete(Assignment assignment)
    {
        T location = assignment.Location as T;
        // Only assignments at a location of this manager's type, with at least one person, start
        // the stages.
        if (location == null || assignment.People == null || assignment.People.Count == 0)
        {
            return;
        }

        // A copy of the people is passed, so the stages walk their own list and not
        // assignment.People.
        OnBeforeWork.Invoke(location, assignment.People.ToList());
    }

    public virtual void Assign(T location, Person person)
    {
    }

    public virtual bool CanAssign(T location, Person person)
    {
        if (location == null) return false;
        if (person == null) return false;

        return true;
    }

    protected virtual void BeforeWork(T location, List<Person> people)
    {
        if (location.HasStories())
        {
            // Each story gets the location and its own copy of the people before it is added to
            // Collection; with stories, no further stage is raised from here.
            for (int i = 0; i < location.Stories.Count; i++)
            {
                location.Stories[i].Location = location;
                location.Stories[i].People = people.ToList();
                if (Collection.AddStory(location.Stories[i].Id, location.Stories[i]))
                {
                }
            }
        }
        else
        {
            OnDuringWork.Invoke(location, people);
        }
    }

    protected virtual void DuringWork(T location, List<Person> people)
    {
        OnAfterWork.Invoke(location, people);
    }

    protected virtual void AfterWork(T location, List<Person> people)
    {
        // Wants are triggered here only for locations without stories, once for the location and
        // once per person below.
        if (!location.HasStories())
        {
            WantManager.Instance.TriggerWants(location, location);
        }

        // Reverse for loop due to modifying list of people during enumeration.
        for (int i = people.Count - 1; i >= 0; i--)
        {
            // Handle charge usage.
            people[i].UseCharge();
            people[i].Calculate();

            if (!location.HasStories())
            {
                WantManager.Instance.TriggerWants(people[i], people[i]);
            }

            // Who ran out of energy goes to the rehab.
            RehabManager.CheckDeath(people[i]);

            // Remove characters who were only sent to the Rehab for Blood that just died.
            if (people[i].HasCharges() && people[i].Charge.IsEmpty())
            {
                Collection.RemoveObject(people[i]);
            }
        }

        // Both the changes above and any made later in this frame are shown by one refresh.
        StartCoroutine(RefreshNextFrame());
    }

    /// <summary>
    /// Waits for the end of this frame and then one more frame before refreshing the people view.
    /// </summary>
    private IEnumerator RefreshNextFrame()
    {
        yield return new WaitForEndOfFrame();
        yield return null;

        // Update the People View, both Characters and Available.
        Game.PeopleView.Refresh();
    }
}
