using Xunit;

// Windows Forms under Mono and the program's singletons are shared by every test: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
