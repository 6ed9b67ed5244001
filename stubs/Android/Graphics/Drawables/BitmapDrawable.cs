// Stand-in for Android.Graphics.Drawables.BitmapDrawable: keeps its bitmap and draws nothing.
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }
}
