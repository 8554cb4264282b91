using Xunit;

// The tests start servers under mono-service and programs that share the test's users file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
