using Xunit;

// Mono crashes now and then when test threads load and compile the same classes at once, so the
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
