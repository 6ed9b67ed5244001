// Stand-in for AndroidX.Core.Content (ContextCompat, FileProvider) and AndroidX.Core.Util (IConsumer).
using Android.Content;
using Android.Content.PM;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }

    public static class FileProvider
    {
        // A provider whose one root is the file system root.
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
            => Android.Net.Uri.Parse("content://" + authority + "/root" + file.AbsolutePath);
    }
}

namespace AndroidX.Core.Util
{
    public interface IConsumer : Android.Runtime.IJavaObject
    {
        void Accept(Java.Lang.Object t);
    }
}
