using Xunit;

// The engine stand-in has one player loop per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
