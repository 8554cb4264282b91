using Xunit;

// The IIS manager factory and the stand-ins' environment variables are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
