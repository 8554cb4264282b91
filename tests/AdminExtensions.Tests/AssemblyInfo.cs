using Xunit;

// The tests share process-wide state: the environment that the console's pwsh processes inherit, the
// code signing certificates that pwsh trusts while a test runs, and the console's container.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
