// Tests of several parts share the registry store and the console: run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
