using Xunit;

// The services under test share the machine's mono-service lock files and the process-wide service
// locator, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
