// Stand-in for the AppsFlyer Unity SDK (install attribution and event tracking): every call does
// nothing; nothing is sent and no callback comes.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static void setIsDebug(bool shouldEnable) { }
    public static void init(string devKey) { }
    public static void setAppID(string appId) { }
    public static void createValidateInAppListener(string objectName, string callbackMethod, string callbackFailedMethod) { }
    public static void setGCMProjectNumber(string projectNumber) { }
    public static void loadConversionData(string callbackObject) { }
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
}
