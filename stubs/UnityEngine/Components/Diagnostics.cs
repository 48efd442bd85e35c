// Stand-in for Unity's UnityEngine.Profiling.Profiler and UnityEngine.Assertions.Assert: samples are ignored.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
