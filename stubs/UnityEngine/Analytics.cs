// Stand-in for the Unity engine (UnityEngine.Analytics): the analytics switches, kept as values; nothing is sent.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static bool enabled { get; set; } = true;

        public static bool deviceStatsEnabled { get; set; } = true;

        public static bool limitUserTracking { get; set; } = false;
    }

    public static class PerformanceReporting
    {
        public static bool enabled { get; set; } = true;
    }
}
