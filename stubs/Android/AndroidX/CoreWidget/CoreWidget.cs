// Stand-in for AndroidX.Core.Widget and AndroidX.Core.View: a scroller that ends at once and ViewCompat posting on the main looper.
using Android.Content;
using Android.Views.Animations;
using Java.Lang;

namespace AndroidX.Core.Widget
{
    public class ScrollerCompat : Java.Lang.Object
    {
        ScrollerCompat() { }

        public static ScrollerCompat Create(Context context, IInterpolator interpolator) => new ScrollerCompat();

        public bool IsFinished { get; private set; } = true;
        public int CurrY { get; private set; }

        /// <summary>Jumps to the end: there are no frames to animate.</summary>
        public void StartScroll(int startX, int startY, int dx, int dy, int duration)
        {
            CurrY = startY + dy;
            IsFinished = true;
        }

        public bool ComputeScrollOffset() => !IsFinished;

        public void AbortAnimation() => IsFinished = true;
    }
}

namespace AndroidX.Core.View
{
    public static class ViewCompat
    {
        public static void PostOnAnimation(Android.Views.View view, IRunnable action) => Android.Views.View.MainHandler.Post(action);
    }
}
