/*
 * Runs the timed and permanent jobs stored in Collection.GameData.Assignments. A duration
 * assignment is created in Queue by Add, started by Send, and moved forward by Tick until its
 * progress reaches 1. It is then announced through OnAssignmentComplete and removed. A permanent
 * assignment, made by AddPermanent, which InitLabor calls for unlocked labor, completes on each
 * Tick and starts again at once. Add, Remove and Cancel keep the links between location,
 * assignment and people in step, and Verify checks them.
 */
using System;
using System.Collections.Generic;
using DriftwoodIsland.Logic;
using UnityEngine.Events;

namespace DriftwoodIsland.Data
{
    public static class Work
    {
        /// <summary>
        /// Listeners run before a finished duration assignment is removed, so they still see its
        /// location and people.
        /// </summary>
        public static UnityEvent<Assignment> OnAssignmentComplete = new UnityEvent<Assignment>();

        public static void Tick()
        {
            if (Collection.GameData.Assignments == null || Collection.GameData.Assignments.Count == 0) return;

            // Walks backwards because End may remove the current assignment from the list.
            for (int i = Collection.GameData.Assignments.Count - 1; i >= 0; i--)
            {
                Assignment assignment = Collection.GameData.Assignments[i];
                TickAssignment(assignment);
            }
        }

        private static void TickAssignment(Assignment assignment)
        {
            switch (assignment.Type)
            {
                case AssignmentType.Duration:
                    {
                        switch (assignment.State)
                        {
                            case AssignmentState.None: break;
                            case AssignmentState.Queue: break;
                            case AssignmentState.Working:

                                // The computed progress is stored on the assignment before the
                                // check, and reaching 1 or more finishes it in the same tick.
                                double progress = BaseExtension.Progress(assignment);
                                BaseExtension.Progress(assignment, progress);

                                if (progress >= 1) End(assignment);
                                break;
                        }
                        break;
                    }
                // End is set to now, and End restarts the assignment through Begin, so a permanent
                // assignment completes once per Tick.
                case AssignmentType.Permanent:
                    {
                        assignment.End = Hourglass.ProjectedNow;
                        End(assignment);
                        break;
                    }
            }
        }

        /// <summary>
        /// Linear search; returns the first assignment at the location, or null.
        /// </summary>
        public static Assignment Find(Location location)
        {
            for (int i = 0; i < Collection.GameData.Assignments.Count; i++)
            {
                if (Collection.GameData.Assignments[i].Location == location) return Collection.GameData.Assignments[i];
            }
            return null;
        }

        /// <summary>
        /// Returns the first assignment whose people include the person, or null.
        /// </summary>
        public static Assignment Find(Person person)
        {
            for (int i = 0; i < Collection.GameData.Assignments.Count; i++)
            {
                for (int k = 0; k < Collection.GameData.Assignments[i].People.Count; k++)
                {
                    if (Collection.GameData.Assignments[i].People[k] == person) return Collection.GameData.Assignments[i];
                }
            }
            return null;
        }

        /// <summary>
        /// A duration assignment starts only from Queue, so Send on one that is already working
        /// does not restart it. A Forage location with consumables gets zero length, so End equals
        /// Start.
        /// </summary>
        private static void Begin(Assignment assignment)
        {
            switch (assignment.Type)
            {
                case AssignmentType.Duration:

                    if (assignment.State != AssignmentState.Queue) return;
                    assignment.Start = Hourglass.ProjectedNow;

                    Forage f = assignment.Location as Forage;
                    TimeSpan duration;
                    if (f != null && f.HasConsumables())
                    {
                        duration = TimeSpan.Zero;
                    }
                    else
                    {
                        duration = DurationExtension.Duration(assignment.Location);
                    }

                    assignment.End = assignment.Start.Add(duration);
                    assignment.Progress = 0;
                    assignment.State = AssignmentState.Working;

                    break;

                case AssignmentType.Permanent:

                    assignment.Start = Hourglass.ProjectedNow;

                    break;
            }
        }

        /// <summary>
        /// Null is ignored, so Rush on a location with no assignment does nothing.
        /// </summary>
        private static void End(Assignment assignment)
        {
            if (assignment == null) return;

            switch (assignment.Type)
            {
                case AssignmentType.Duration:
                    {
                        OnAssignmentComplete.Invoke(assignment);
                        Remove(assignment);
                        break;
                    }
                case AssignmentType.Permanent:
                    {
                        OnAssignmentComplete.Invoke(assignment);
                        Begin(assignment);
                        break;
                    }
            }
        }

        /// <summary>
        /// Does nothing if the location already has an assignment of either type.
        /// </summary>
        public static void AddPermanent(Location location)
        {
            Assignment assignment = Find(location);

            if (assignment == null)
            {
                assignment = new Assignment();
                assignment.Type = AssignmentType.Permanent;
                Collection.GameData.Assignments.Add(assignment);


                assignment.State = AssignmentState.None;
                location.Assignment = assignment;
                assignment.Location = location;
                assignment.Start = Hourglass.ProjectedNow;
                assignment.People = new List<Person>();
            }
        }

        /// <summary>
        /// Both references are cleared before the assignment leaves the list.
        /// </summary>
        public static void RemovePermanent(Location location)
        {
            Assignment assignment = Find(location);
            if (assignment != null)
            {
                // remove reverences
                assignment.Location = null;
                location.Assignment = null;

                // begin remove
                Collection.GameData.Assignments.Remove(assignment);
            }
        }

        /// <summary>
        /// Creates a queued duration assignment for the location if none exists, and puts an
        /// existing one that is not working back in Queue. The location is paid for only if it has
        /// not been paid yet.
        /// </summary>
        public static void Add(Location location, Person person)
        {
            Assignment assignment = Find(location);
            if (assignment == null)
            {
                assignment = new Assignment();
                assignment.Type = AssignmentType.Duration;
                Collection.GameData.Assignments.Add(assignment);

                
                assignment.State = AssignmentState.Queue;
                location.Assignment = assignment;
                assignment.Location = location;
                assignment.People = null;
            }
            if (assignment.State != AssignmentState.Working) assignment.State = AssignmentState.Queue;

            // a person works at one place: leave the one before
            if (person.Assignment != null && person.Assignment != assignment && person.Assignment.Location != null)
            {
                Remove(person.Assignment.Location, person);
            }
            person.Assignment = assignment;

            // People starts null on a new assignment and is created here; a person is listed only
            // once.
            if (assignment.People == null) assignment.People = new List<Person>();

            if (!assignment.People.Contains(person))
            {
                assignment.People.Add(person);
            }

            if (!location.IsPayed())
            {
                location.Pay();
            }
        }

        /// <summary>
        /// The person's link is cleared even when they were not listed. An emptied assignment goes
        /// to None but stays in the list and on its location.
        /// </summary>
        public static void Remove(Location location, Person person)
        {
            Assignment assignment = Find(location);
            if (assignment != null)
            {
                if (assignment.People.Contains(person))
                {
                    assignment.People.Remove(person);
                }
                person.Assignment = null;

                if (assignment.People.Count == 0)
                {
                    assignment.State = AssignmentState.None;
                }
            }
        }

        /// <summary>
        /// Before the links are cleared, each person's last location group is written to
        /// Game.peopleLocations, inserted or overwritten by id. No completion event fires here.
        /// </summary>
        public static void Remove(Assignment assignment)
        {
            if (assignment == null) return;

            // remove reverences
            assignment.Location.Assignment = null;
            if (assignment.People != null)
            {
                for (int i = 0; i < assignment.People.Count; i++)
                {
                    if (Game.peopleLocations.ContainsKey(assignment.People[i].Id))
                        Game.peopleLocations[assignment.People[i].Id] = assignment.Location.Group;
                    else
                        Game.peopleLocations.Add(assignment.People[i].Id, assignment.Location.Group);

                    assignment.People[i].Assignment = null;
                }
                assignment.People.Clear();
            }

            assignment.State = AssignmentState.None;

            // begin remove
            Collection.GameData.Assignments.Remove(assignment);
        }

        /// <summary>
        /// True when any queued assignment is at a location other than a Labor.
        /// </summary>
        public static bool Waiting()
        {
            foreach (Assignment current in Collection.GameData.Assignments)
            {
                if (current.State == AssignmentState.Queue && !(current.Location is Labor))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Send acts only on duration assignments, and Begin only on queued ones, so working and
        /// permanent assignments are left as they are.
        /// </summary>
        public static void SendAll()
        {
            for (int i = 0; i < Collection.GameData.Assignments.Count; i++)
            {
                Send(Collection.GameData.Assignments[i]);
            }
        }

        public static void Send(Assignment assignment)
        {
            if (assignment.Type == AssignmentType.Duration)
            {
                Begin(assignment);
            }
        }

        public static void Send(Location location)
        {
            Assignment assignment = Find(location);

            if (assignment != null)
            {
                Send(assignment);
            }
        }

        /// <summary>
        /// Finishes the assignment now. A duration one fires the event and is removed; a permanent
        /// one fires and restarts.
        /// </summary>
        public static void Rush(Location location)
        {
            Assignment assignment = Find(location);
            End(assignment);
        }

        public static void Rush(Assignment assignment)
        {
            End(assignment);
        }

        /// <summary>
        /// Backwards because rushing a duration assignment removes it from the list.
        /// </summary>
        public static void RushAll()
        {
            for (int i = Collection.GameData.Assignments.Count - 1; i >= 0; i--)
            {
                Rush(Collection.GameData.Assignments[i]);
            }
        }

        /// <summary>
        /// No completion event fires. An assignment with no location is only dropped from the list;
        /// otherwise Remove also unlinks its people and location.
        /// </summary>
        public static void Cancel(Assignment assignment)
        {
            if (assignment == null) return;

            if (assignment.Location == null)
            {
                Collection.GameData.Assignments.Remove(assignment);
                return;
            }
            Remove(assignment);
        }

        public static void Cancel(Location location)
        {
            Cancel(Find(location));
        }

        /// <summary>
        /// True only when the location's assignment is the one Find returns, it has a people list,
        /// and each person in it is non-null and points back to it.
        /// </summary>
        public static bool Verify(Location location)
        {
            Assignment assignment = location.Assignment;
            return assignment != null && Find(location) == assignment && assignment.People != null
                && assignment.People.TrueForAll(x => x != null && x.Assignment == assignment);
        }

        /// <summary>
        /// Permanent assignments are made only for unlocked labor locations, then every permanent
        /// timer starts from now.
        /// </summary>
        public static void InitLabor()
        {
            List<Labor> labors = Collection.GetGroup<Labor>("labor");
            for (int i = 0; i < labors.Count; i++)
            {
                if (!labors[i].IsLocked()) AddPermanent(labors[i]);
            }
            ResetAllTimers(true);
        }

        /// <summary>
        /// With permanent true, permanent assignments restart at now. With false, working duration
        /// assignments shift to start now but keep their length, so a 30-minute job ends 30 minutes
        /// from now. Queued assignments are untouched.
        /// </summary>
        public static void ResetAllTimers(bool permanent)
        {
            foreach (Assignment assignment in Collection.GameData.Assignments)
            {
                if (permanent && assignment.Type == AssignmentType.Permanent)
                {
                    assignment.Start = Hourglass.ProjectedNow;
                }
                else if (!permanent && assignment.Type == AssignmentType.Duration && assignment.State == AssignmentState.Working)
                {
                    TimeSpan length = assignment.End - assignment.Start;
                    assignment.Start = Hourglass.ProjectedNow;
                    assignment.End = assignment.Start.Add(length);
                }
            }
        }
    }
}
