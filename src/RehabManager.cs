/*
 * Sends dead people to their own rehab location and restores their energy when it ends,
 * specializing the stages of LocationManager<Rehab>. The rehab time grows with a death counter
 * held by the world, shared by all people and copied to each rehab, and is capped at eight hours.
 * The finished rehab restores a share of each person's maximum energy, then locks the rehab and
 * schedules an autosave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

public class RehabManager : LocationManager<Rehab>
{
    /// <summary>
    /// Eight hours in milliseconds, the cap on one rehab's time.
    /// </summary>
    public const double MAX_REHAB_TIME = 8 * 60 * 60 * 1000;
    public const float ENERGY_GAIN_PERCENT = 0.85f;

    public static void Rehabilitate(Person person)
    {
        // Without a rehab for the person there is no rehab; a person whose charges are spent is
        // removed instead.
        Rehab rehab = Collection.GetObject<Rehab>(person.Id + "_rehab");
        if (rehab == null)
        {
            // Bugfix: When traveling to a new location death counter isn't matching.
            if (person.HasCharges() && person.Charge.IsEmpty())
            {
                Collection.RemoveObject(person);
                Game.PeopleView.Refresh();
            }
            return;
        }

        rehab.Unlock();

        // An occupied rehab whose assignment no longer verifies is cancelled before the new one
        // starts.
        if (rehab.IsOccupied() && !Work.Verify(rehab))
        {
            Work.Cancel(rehab.Assignment);
        }

        Collection.World.RehabEffect.DeathCounter++;
        rehab.DeathCounter = Collection.World.RehabEffect.DeathCounter;

        // Time per death times the death counter, capped: 30 minutes per death and counter 3 give
        // 90 minutes, while counter 20 gives 600 minutes, capped to 480.
        TimeSpan timePerDeath = Collection.World.RehabEffect.Duration.Countdown();
        double rehabTime = timePerDeath.TotalMilliseconds;
        rehabTime *= rehab.DeathCounter;
        rehabTime = Math.Min(rehabTime, MAX_REHAB_TIME);

        // Special Case: Adam Death 1 should take 35 seconds to repair.
        if (person?.Id == PersonManager.ADAM && Collection.World.RehabEffect.DeathCounter == 1)
        {
            rehabTime = 35 * 1000f; // 35 seconds
        }

        rehab.Duration.Countdown(TimeSpan.FromMilliseconds(rehabTime));

        // Starting the assignment makes its end come back through OnAssignmentComplete and the
        // stages.
        Work.Add(rehab, person);
        Work.Send(rehab);

        Game.RehabView.Refresh();
        
        AnalyticsManager.SendEvent("death", new Dictionary<string, object> {
                { "survivor_id", person.Id },
                { "enemy_id", "NA" },
        });
    }

    /// <summary>
    /// Only a dead person not already healing is sent; returns whether they were.
    /// </summary>
    public static bool CheckDeath(Person person)
    {
        if (person == null || !person.IsDead() || person.IsHealing())
        {
            return false;
        }

        Rehabilitate(person);
        return true;
    }

    public static void Heal(Person person)
    {
        if(person.IsHealing())
        {
            // Ends the rehab assignment now.
            Work.Rush(person.Assignment);
        }
    }

    protected override void DuringWork(Rehab location, List<Person> people)
    {
        for (int i = 0; i < people.Count; i++)
        {
            EnergyModifier mod = new EnergyModifier();
            // With 100 maximum energy, 85 energy is added.
            float restore = ENERGY_GAIN_PERCENT * people[i].Energy.Max;
            mod.Current += restore;
            people[i].Add(mod, true);
            
            AnalyticsManager.SendEvent("heal", new Dictionary<string, object> {
                    { "survivor_id", people[i].Id },
            });
        }

        // The base raises AfterWork before the rehab is locked.
        base.DuringWork(location, people);
        location.Lock();

        Game.RehabView.PlaySoundComplete();
        AnimationSequence.Add(Game.RehabView.RefreshDelay(0, 0));
    }

    protected override void AfterWork(Rehab location, List<Person> people)
    {
        // The base uses charges, triggers wants and checks deaths before the autosave is
        // scheduled.
        base.AfterWork(location, people);

        DriftwoodIsland.Game.Instance.ScheduleAutoSave();
    }
}
