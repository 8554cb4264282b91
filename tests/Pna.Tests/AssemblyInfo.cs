using Xunit;

// The token certificate in the machine store and the sites' ports are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
