using Xunit;

// The tests share the process-wide configuration override and service locator.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
