using Xunit;

// The tests share process-wide state: the environment that the console's pwsh processes inherit, and
// the code signing certificates that pwsh trusts while a test runs.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
