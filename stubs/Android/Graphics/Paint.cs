// Stand-in for Android.Graphics' Paint, Typeface, Shader and mask filters: they keep their settings.
using System;

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags { AntiAlias = 1 }

    public class Paint : Java.Lang.Object
    {
        public Paint() { }
        public Paint(PaintFlags flags) { AntiAlias = flags.HasFlag(PaintFlags.AntiAlias); }

        public Color Color { get; set; } = Color.Black;
        public int Alpha { get => (Color.ToArgb() >> 24) & 0xFF; set => Color = Color.Argb(value, Color.GetRedComponent(Color), Color.GetGreenComponent(Color), Color.GetBlueComponent(Color)); }
        public bool AntiAlias { get; set; }
        public float TextSize { get; set; } = 12;
        public float StrokeWidth { get; set; }
        public Align TextAlign { get; set; } = Align.Left;
        public Typeface Typeface { get; private set; }
        private Shader shader;
        private MaskFilter maskFilter;
        private Style style = Style.Fill;

        public Typeface SetTypeface(Typeface typeface) { Typeface = typeface; return typeface; }
        public Shader SetShader(Shader shader) { this.shader = shader; return shader; }
        public MaskFilter SetMaskFilter(MaskFilter maskfilter) { maskFilter = maskfilter; return maskfilter; }
        public void SetStyle(Style style) => this.style = style;

        /// <summary>A plausible width: 0.6 × TextSize per Latin character, TextSize per wide (CJK) one.</summary>
        public float MeasureText(string text)
        {
            float width = 0;
            // Null measures 0 here; Android throws for null text.
            foreach (var c in text ?? "")
                width += c >= 0x1100 ? TextSize : TextSize * 0.6f;
            return width;
        }

        public FontMetrics GetFontMetrics()
            => new FontMetrics { Top = -1.06f * TextSize, Ascent = -0.93f * TextSize, Descent = 0.24f * TextSize, Bottom = 0.27f * TextSize };

        public sealed class Align : Java.Lang.Object
        {
            private readonly string name;
            private Align(string name) { this.name = name; }
            public static Align Left { get; } = new Align("LEFT");
            public static Align Center { get; } = new Align("CENTER");
            public static Align Right { get; } = new Align("RIGHT");
            public override string ToString() => name;
        }

        public sealed class Style : Java.Lang.Object
        {
            private readonly string name;
            private Style(string name) { this.name = name; }
            public static Style Fill { get; } = new Style("FILL");
            public static Style Stroke { get; } = new Style("STROKE");
            public override string ToString() => name;
        }

        public class FontMetrics : Java.Lang.Object
        {
            public float Ascent, Bottom, Descent, Top;
        }
    }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(string name) { Name = name; }
        /// <summary>Stub-only: the font's file or family name.</summary>
        public string Name { get; }

        public static Typeface Default { get; } = new Typeface("sans-serif");
        public static Typeface DefaultBold { get; } = new Typeface("sans-serif-bold");

        public static Typeface CreateFromFile(string path) => new Typeface(path);

        public class CustomFallbackBuilder : Java.Lang.Object
        {
            private string name;
            public CustomFallbackBuilder(Fonts.FontFamily family) { name = family.Name; }
            /// <summary>
            /// No cap on fallbacks here; Android throws past its maximum custom fallback count.
            /// </summary>
            public CustomFallbackBuilder AddCustomFallback(Fonts.FontFamily family) { name += "," + family.Name; return this; }
            public CustomFallbackBuilder SetSystemFallback(string familyName) { name += "," + familyName; return this; }
            public Typeface Build() => new Typeface(name);
        }
    }

    public class Shader : Java.Lang.Object
    {
        public sealed class TileMode : Java.Lang.Object
        {
            private TileMode() { }
            public static TileMode Clamp { get; } = new TileMode();
        }
    }

    public class RadialGradient : Shader
    {
        /// <summary>
        /// Arguments are not checked; Android throws for fewer than two colours or stops of another
        /// length.
        /// </summary>
        public RadialGradient(float centerX, float centerY, float radius, int[] colors, float[] stops, TileMode tileMode) { }
    }

    public class MaskFilter : Java.Lang.Object { }

    public class BlurMaskFilter : MaskFilter
    {
        public BlurMaskFilter(float radius, Blur style) { }

        public sealed class Blur : Java.Lang.Object
        {
            private Blur() { }
            public static Blur Normal { get; } = new Blur();
        }
    }
}
