// Stand-in for Android.Graphics.Fonts: fonts and families that only keep their file name.
namespace Android.Graphics.Fonts
{
    public class Font : Java.Lang.Object
    {
        private Font(string name) { Name = name; }
        internal string Name { get; }

        public class Builder : Java.Lang.Object
        {
            private readonly Java.IO.File file;
            public Builder(Java.IO.File file) { this.file = file; }
            /// <summary>
            /// Never reads the file; Android throws IOException if unreadable.
            /// </summary>
            public Font Build() => new Font(file.Path);
        }
    }

    public class FontFamily : Java.Lang.Object
    {
        private FontFamily(string name) { Name = name; }
        internal string Name { get; }

        public class Builder : Java.Lang.Object
        {
            private readonly Font font;
            public Builder(Font font) { this.font = font; }
            public FontFamily Build() => new FontFamily(font.Name);
        }
    }
}
