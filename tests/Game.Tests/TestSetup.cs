using Xunit;

// The frame loop and the game's managers are one-threaded and shared, as in Unity.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
