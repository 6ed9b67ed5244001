// Stand-in for Android's Java.IO.File: a path over System.IO.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        /// <summary>
        /// Keeps the path as given, whereas Java normalizes separators.
        /// </summary>
        public File(string pathname) { Path = pathname; }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        public override string ToString() => Path;
    }
}
