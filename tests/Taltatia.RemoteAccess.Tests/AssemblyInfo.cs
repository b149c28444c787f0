using Xunit;

// NetworkService's availability is static: tests that change it must not overlap others.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
