using Xunit;

// The repository's context is static, so tests that reach the database must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
