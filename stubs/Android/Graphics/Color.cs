// Stand-in for Android.Graphics.Color: a real 32-bit ARGB value.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public readonly struct Color
    {
        private readonly int argb;
        public Color(int argb) { this.argb = argb; }

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Chocolate => new Color(unchecked((int)0xFFD2691E));
        public static Color Transparent => new Color(0);

        public int ToArgb() => argb;

        public static Color Argb(int alpha, int red, int green, int blue)
            => new Color((alpha & 0xFF) << 24 | (red & 0xFF) << 16 | (green & 0xFF) << 8 | (blue & 0xFF));

        public static int GetRedComponent(int color) => (color >> 16) & 0xFF;
        public static int GetGreenComponent(int color) => (color >> 8) & 0xFF;
        public static int GetBlueComponent(int color) => color & 0xFF;

        /// <summary>"#RRGGBB" or "#AARRGGBB"; anything else throws, as on Android.</summary>
        public static Color ParseColor(string colorString)
        {
            // Colour names such as "red" throw here, though Android accepts them.
            if (colorString == null || colorString.Length < 1 || colorString[0] != '#' || (colorString.Length != 7 && colorString.Length != 9))
                throw new ArgumentException("Unknown color");
            var value = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (colorString.Length == 7) value |= 0xFF000000;
            return new Color(unchecked((int)value));
        }

        public static implicit operator int(Color color) => color.argb;

        public override string ToString() => "#" + argb.ToString("X8");
    }
}
