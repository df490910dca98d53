using Xunit;

// The game keeps its state in statics (Collection, Game.Instance), as Unity does: one test at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]
