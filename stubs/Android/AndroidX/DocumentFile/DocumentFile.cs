// Stand-in for AndroidX.DocumentFile.Provider.DocumentFile: a file or folder named by a file: URI's path.
using System.IO;
using Android.Content;

namespace AndroidX.DocumentFile.Provider
{
    public class DocumentFile : Java.Lang.Object
    {
        private readonly string path;
        private DocumentFile(string path) { this.path = path; }

        public Android.Net.Uri Uri => Android.Net.Uri.FromFile(new Java.IO.File(path));

        public static DocumentFile FromTreeUri(Context context, Android.Net.Uri treeUri) => new DocumentFile(treeUri.Path);

        public bool Exists() => File.Exists(path) || Directory.Exists(path);

        public DocumentFile FindFile(string displayName)
        {
            var child = Path.Combine(path, displayName);
            return File.Exists(child) || Directory.Exists(child) ? new DocumentFile(child) : null;
        }

        /// <summary>
        /// Unlike AndroidX, mimeType is ignored and an existing file is overwritten.
        /// </summary>
        public DocumentFile CreateFile(string mimeType, string displayName)
        {
            var child = Path.Combine(path, displayName);
            File.Create(child).Dispose();
            return new DocumentFile(child);
        }
    }
}
