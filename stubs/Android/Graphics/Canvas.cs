// Stand-in for Android.Graphics.Canvas: draws nothing, but records the text drawn so the device can show it.
using System.Collections.Generic;

namespace Android.Graphics
{
    public class Canvas : Java.Lang.Object
    {
        /// <summary>Stub-only: every DrawText call (text, x, y) since the device last cleared the list.</summary>
        public static readonly List<(string Text, float X, float Y)> TextDrawn = new List<(string, float, float)>();

        private int saveCount = 1;

        public Canvas() { }
        public Canvas(Bitmap bitmap) { }

        public void DrawText(string text, float x, float y, Paint paint)
        {
            lock (TextDrawn) TextDrawn.Add((text, x, y));
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
        public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint) { }
        public void DrawRect(RectF rect, Paint paint) { }
        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }
        public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
        public void DrawColor(Color color, PorterDuff.Mode mode) { }
        public int Save() => saveCount++;
        /// <summary>
        /// Restoring more often than saved does nothing here; Android throws IllegalStateException.
        /// </summary>
        public void Restore() { if (saveCount > 1) saveCount--; }
        public void RestoreToCount(int count) => saveCount = count;
        public void Rotate(float degrees) { }
        public void Scale(float sx, float sy) { }
        public void Translate(float dx, float dy) { }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public sealed class Mode : Java.Lang.Object
        {
            private Mode() { }
            public static Mode Clear { get; } = new Mode();
        }
    }
}
