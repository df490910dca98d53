/*
 * Keeps lists of change transitions recorded per person, and moves a person's place in the game to
 * an upgraded person. Upgrade unlocks the new person, hands over any assignment and the old
 * person's seat in each mech crew, passes on the hat and tool when the new person may equip them,
 * and locks the old person last.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

public class PersonManager : MonoBehaviour
{
    public const string ADAM = "person_adam";
    public const string WEAK_ADAM = "person_weak_adam";

    public static PersonManager Instance;

    Dictionary<Person, List<ChangeTransition>> personChangeTransitions = new Dictionary<Person, List<ChangeTransition>>();

    /// <summary>
    /// A person's list is created on their first transition and grows with each one added.
    /// </summary>
    public void AddPersonChangeTransition(Person p, Change before, Change after, ChangeTransitionType changeTransitionType)
    {
        if (!personChangeTransitions.ContainsKey(p))
        {
            personChangeTransitions.Add(p, new List<ChangeTransition>(5));
        }

        personChangeTransitions[p].Add(new ChangeTransition() { from = before, to = after, type = changeTransitionType });
    }

    /// <summary>
    /// With remove true the list is handed over and forgotten, so the next call starts fresh; an
    /// unknown person gets a new empty list that is not stored.
    /// </summary>
    public List<ChangeTransition> GetChangeTransitions(Person p, bool remove)
    {
        if (personChangeTransitions.ContainsKey(p))
        {
            var changeTransitions = personChangeTransitions[p];
            
            if (remove)
            {
                personChangeTransitions.Remove(p);
            }

            return changeTransitions;
        }

        return new List<ChangeTransition>();
    }

    void Awake()
    {
        Instance = this;
    }

    public void Upgrade(Person fromPerson, Person toPerson)
    {
        toPerson.Unlock();

        // Assignment
        if (fromPerson.IsBusy())
        {
            Assignment assignment = fromPerson.Assignment;
            // The new person takes the old one's place in the assignment's people and the
            // assignment itself, so the running work carries on with them.
            assignment.People.Remove(fromPerson);
            assignment.People.Add(toPerson);

            fromPerson.Assignment = null;
            toPerson.Assignment = assignment;
            Game.LaborView.Refresh();
        }

        // Mech
        var mechs = Collection.GetGroup<Mech>("person", true).ToList();
        foreach (var mech in mechs)
        {
            if (mech.Crew == null)
            {
                continue;
            }

            // A copy of the crew is walked because the crew list itself is changed; the break
            // swaps the person at most once per mech, which is then recalculated.
            var crew = mech.Crew.ToList();
            foreach (var miner in crew)
            {
                if (miner == fromPerson)
                {
                    mech.Crew.Remove(fromPerson);
                    mech.Crew.Add(toPerson);

                    mech.Calculate();
                    break;
                }
            }
        }
        // Loses gear.

        var oldHat = fromPerson.Equipment.Hat;
        var oldTool = fromPerson.Equipment.Tool;

        if (oldHat != null)
        {
            Hat removedHat = null;
            // Equipping null takes the hat off; what Equip returns goes to the new person only if
            // they may equip a hat, after which CanEquipHat is set false.
            Hat returnedHat = fromPerson.Equip(removedHat);

            if (returnedHat != null && toPerson.Equipment.CanEquipHat)
            {
                toPerson.Equip(returnedHat);
                toPerson.Equipment.CanEquipHat = false;
            }
        }

        if (oldTool != null)
        {
            Tool removedTool = null;
            Tool returnedTool = fromPerson.Equip(removedTool);

            if (returnedTool != null && toPerson.Equipment.CanEquipTool)
            {
                toPerson.Equip(returnedTool);
            }
        }

        // Locked only after its assignment, crew seats and gear have been handed over.
        fromPerson.Lock();
    }
}
