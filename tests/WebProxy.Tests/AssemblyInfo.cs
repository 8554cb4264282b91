using Xunit;

// HttpHelpers' settings and the web servers' ports are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
