using Xunit;

// The resource serialisation registry and the stand-ins' environment are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
