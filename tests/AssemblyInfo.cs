using Xunit;

// The parts share one CoDIA thread, the registry and the print queue, and libgdiplus is not safe for parallel
// drawing: the test classes run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
