using Xunit;

// The stand-in engine's scene, time and modules are global, as Unity's are.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
