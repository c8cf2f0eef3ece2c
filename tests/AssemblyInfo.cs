// The Unity stand-in's frame loop and object registry are global, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
