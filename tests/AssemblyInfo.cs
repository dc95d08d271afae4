// The engine stand-in and the program keep static state: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
