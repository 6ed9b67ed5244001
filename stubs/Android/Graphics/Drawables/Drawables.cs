// Stand-in for Android.Graphics.Drawables: drawables that keep their bounds and colour and draw nothing.
using System.Collections.Generic;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; } = new Rect();
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public void SetBounds(int left, int top, int right, int bottom) => Bounds.Set(left, top, right, bottom);
        public virtual void Draw(Canvas canvas) { }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public abstract class Animatable2AnimationCallback : Java.Lang.Object
    {
        public virtual void OnAnimationStart(Drawable drawable) { }
        public virtual void OnAnimationEnd(Drawable drawable) { }
    }

    /// <summary>An animation with no frames here: Start runs it to its end at once.</summary>
    public class AnimatedImageDrawable : Drawable
    {
        private readonly List<Animatable2AnimationCallback> callbacks = new List<Animatable2AnimationCallback>();

        public int RepeatCount { get; set; }
        public bool IsRunning => false;

        public void RegisterAnimationCallback(Animatable2AnimationCallback callback) => callbacks.Add(callback);
        public bool UnregisterAnimationCallback(Animatable2AnimationCallback callback) => callbacks.Remove(callback);

        public void Start()
        {
            // End follows start at once and RepeatCount is ignored; on Android an infinite repeat
            // never ends.
            foreach (var callback in callbacks.ToArray()) callback.OnAnimationStart(this);
            foreach (var callback in callbacks.ToArray()) callback.OnAnimationEnd(this);
        }
    }
}
