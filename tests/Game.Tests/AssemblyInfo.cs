using Xunit;

// The engine stand-in is one per process, as Unity is: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
