using Xunit;

// Log, CommandLine and PathManager are process-wide: test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
