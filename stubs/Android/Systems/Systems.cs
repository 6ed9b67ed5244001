// Stand-in for Android.Systems (libcore's Os): file status where every file belongs to the app.
namespace Android.Systems
{
    public static class Os
    {
        public static StructStat Stat(string path) => new StructStat { StUid = Android.Content.PM.ApplicationInfo.AppUid };
    }

    public sealed class StructStat : Java.Lang.Object
    {
        public int StUid { get; internal set; }
    }
}
