// Stand-in for Android.Net: Uri (parsed by hand as Android does) and ConnectivityManager.
namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
            var colon = text.IndexOf(':');
            var slash = text.IndexOf('/');
            Scheme = colon > 0 && (slash < 0 || colon < slash) ? text.Substring(0, colon) : null;
            var rest = Scheme == null ? text : text.Substring(colon + 1);
            if (Scheme != null && !rest.StartsWith("/")) return; // opaque, e.g. "package:name": no path
            var end = rest.IndexOfAny(new[] { '?', '#' });
            if (end >= 0) rest = rest.Substring(0, end);
            if (rest.StartsWith("//"))
            {
                var pathStart = rest.IndexOf('/', 2);
                Authority = pathStart < 0 ? rest.Substring(2) : rest.Substring(2, pathStart - 2);
                rest = pathStart < 0 ? "" : rest.Substring(pathStart);
            }
            Path = System.Uri.UnescapeDataString(rest);
        }

        public static Uri Empty { get; } = new Uri("");
        public string Scheme { get; }
        public string Authority { get; }
        public string Path { get; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file)
            => new Uri("file://" + string.Join("/", System.Array.ConvertAll(file.AbsolutePath.Split('/'), System.Uri.EscapeDataString)));

        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri other && other.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }

    public enum ConnectivityType { Mobile = 0, Wifi = 1 }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected { get; set; } = true;
    }

    /// <summary>The device is on a Wi-Fi network (the LAN features use it).</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        private readonly NetworkInfo wifi = new NetworkInfo();
        public NetworkInfo GetNetworkInfo(ConnectivityType networkType) => networkType == ConnectivityType.Wifi ? wifi : null;
    }
}
