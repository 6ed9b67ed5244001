// Stand-in for Android.Graphics' Bitmap, BitmapFactory and ImageDecoder: images that know only their size.
using System;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    public static class BitmapFactory
    {
        /// <summary>Reads the size from a PNG, GIF or JPEG header; null for data it cannot read, as on Android.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var d = new ReadOnlySpan<byte>(data, offset, length);
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
                return new Bitmap(BigEndian(d.Slice(16)), BigEndian(d.Slice(20)));
            if (d.Length >= 10 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F')
                return new Bitmap(d[6] | d[7] << 8, d[8] | d[9] << 8);
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                var i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    var marker = d[i + 1];
                    var size = d[i + 2] << 8 | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        return new Bitmap(d[i + 7] << 8 | d[i + 8], d[i + 5] << 8 | d[i + 6]);
                    i += 2 + size;
                }
            }
            return null;
        }

        private static int BigEndian(ReadOnlySpan<byte> b) => b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3];
    }

    public static class ImageDecoder
    {
        public static Source CreateSource(byte[] buffer) => new Source(buffer);

        // The only images decoded this way are the key-press animations.
        public static Drawables.Drawable DecodeDrawable(Source src) => new Drawables.AnimatedImageDrawable();

        public sealed class Source : Java.Lang.Object
        {
            internal Source(byte[] buffer) { }
        }
    }
}
