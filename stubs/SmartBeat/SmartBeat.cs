// Stand-in for the SmartBeat crash-reporting SDK's Unity API (its SmartBeatBehaviour lies in src/SmartBeat):
// every call does nothing; no report is made.
namespace SmartBeat
{
    public static class SmartBeat
    {
        public static void init(string appKey, bool enabled) { }
        public static void enableScreenshot() { }
        public static void setUserId(string userId) { }
        public static void onPause(bool pause) { }
    }
}
