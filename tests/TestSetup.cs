using Xunit;

// The stand-in's engine is one per process, as Unity's is, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
