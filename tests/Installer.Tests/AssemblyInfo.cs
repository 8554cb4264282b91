using Xunit;

// The console program's runs share this process's registry setting, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
