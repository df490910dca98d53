using System;
using System.Collections.Generic;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland.Data
{
    public class Work
    {
        public Work()
        {
        }

        public void Tick()
        {
            if (Collection.GameData.Assignments == null || Collection.GameData.Assignments.Count == 0) return;

            for (int i = Collection.GameData.Assignments.Count - 1; i >= 0; i--)
            {
                Assignment assignment = Collection.GameData.Assignments[i];
                TickAssignment(assignment);
            }
        }

        private void TickAssignment(Assignment assignment)
        {
            switch (assignment.Type)
            {
                case AssignmentType.Action:
                    {
                        switch (assignment.State)
                        {
                            case AssignmentState.NoWorker: break;
                            case AssignmentState.WaitingForWorker: break;
                            case AssignmentState.Progress:

                                double progress = BaseExtension.Progress(assignment);
                                BaseExtension.Progress(assignment, progress);

                                if (progress >= 1) End(assignment);
                                break;
                        }
                        break;
                    }
                case AssignmentType.Fixed:
                    {
                        assignment.End = Hourglass.ProjectedNow;
                        End(assignment);
                        break;
                    }
            }
        }

        private Assignment FindAssignment(Location location)
        {
            for (int i = 0; i < Collection.GameData.Assignments.Count; i++)
            {
                if (Collection.GameData.Assignments[i].Location == location) return Collection.GameData.Assignments[i];
            }
            return null;
        }

        private Assignment FindAssignment(Person person)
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

        private void Begin(Assignment assignment)
        {
            switch (assignment.Type)
            {
                case AssignmentType.Action:

                    if (assignment.State != AssignmentState.WaitingForWorker) return;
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
                    assignment.State = AssignmentState.Progress;

                    break;

                case AssignmentType.Fixed:

                    assignment.Start = Hourglass.ProjectedNow;

                    break;
            }
        }

        private void End(Assignment assignment)
        {
            if (assignment == null) return;

            switch (assignment.Type)
            {
                case AssignmentType.Action:
                    {
                        Commands.Work(assignment);
                        Remove(assignment);
                        break;
                    }
                case AssignmentType.Fixed:
                    {
                        Commands.Work(assignment);
                        Begin(assignment);
                        break;
                    }
            }
        }

        public void AddPermanent(Location location)
        {
            Assignment assignment = FindAssignment(location);

            if (assignment == null)
            {
                assignment = new Assignment();
                assignment.Type = AssignmentType.Fixed;
                Collection.GameData.Assignments.Add(assignment);


                assignment.State = AssignmentState.NoWorker;
                location.Assignment = assignment;
                assignment.Location = location;
                assignment.Start = Hourglass.ProjectedNow;
                assignment.People = new List<Person>();
            }
        }

        public void RemovePermanent(Location location)
        {
            Assignment assignment = FindAssignment(location);
            if (assignment != null)
            {
                // remove reverences
                assignment.Location = null;
                location.Assignment = null;

                // begin remove
                Collection.GameData.Assignments.Remove(assignment);
            }
        }

        public void Add(Location location, Person person)
        {
            Assignment assignment = FindAssignment(location);
            if (assignment == null)
            {
                assignment = new Assignment();
                assignment.Type = AssignmentType.Action;
                Collection.GameData.Assignments.Add(assignment);

                
                assignment.State = AssignmentState.WaitingForWorker;
                location.Assignment = assignment;
                assignment.Location = location;
                assignment.People = null;
            }
            assignment.State = AssignmentState.WaitingForWorker;
            person.Assignment = assignment;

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

        public void Remove(Location location, Person person)
        {
            Assignment assignment = FindAssignment(location);
            if (assignment != null)
            {
                if (assignment.People.Contains(person))
                {
                    assignment.People.Remove(person);
                }
                person.Assignment = null;

                if (assignment.People.Count == 0)
                {
                    assignment.State = AssignmentState.NoWorker;
                }
            }
        }

        public void Remove(Assignment assignment)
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

            assignment.State = AssignmentState.NoWorker;

            // begin remove
            Collection.GameData.Assignments.Remove(assignment);
        }

        public bool Waiting()
        {
            foreach (Assignment current in Collection.GameData.Assignments)
            {
                if (current.State == AssignmentState.WaitingForWorker && !(current.Location is Labor))
                {
                    return true;
                }
            }
            return false;
        }

        public void SendAll()
        {
            for (int i = 0; i < Collection.GameData.Assignments.Count; i++)
            {
                Send(Collection.GameData.Assignments[i]);
            }
        }

        public void Send(Assignment assignment)
        {
            if (assignment.Type == AssignmentType.Action)
            {
                Begin(assignment);
            }
        }

        public void Send(Location location)
        {
            Assignment assignment = FindAssignment(location);

            if (assignment != null)
            {
                Send(assignment);
            }
        }

        public void Rush(Location location)
        {
            Assignment assignment = FindAssignment(location);
            End(assignment);
        }

        public void Rush(Assignment assignment)
        {
            End(assignment);
        }

        public void RushAll()
        {
            for (int i = Collection.GameData.Assignments.Count - 1; i >= 0; i--)
            {
                Rush(Collection.GameData.Assignments[i]);
            }
        }
    }
}
