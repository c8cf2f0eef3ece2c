// Stand-ins for the Google Play services classes (com.google.android.gms) that the project's generated JNI
// wrappers (src/Com/Google/Android/Gms/Common/Api/Wrappers.cs) name in their signatures. There is no Java
// side here, so they carry nothing.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public class PendingResult<R> { }
    public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
}
