using Xunit;

// The tests share this process's registry, installer and engine state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
