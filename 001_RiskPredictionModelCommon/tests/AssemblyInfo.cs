using Xunit;

// The tests share one database file, so tests that reach it must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
