using Xunit;

// The converters share the module's singletons (trial gate, settings file), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
