using Xunit;

// The tests share the program's one static connection (DBAccess.Wspolne), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
