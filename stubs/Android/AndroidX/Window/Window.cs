// Stand-in for AndroidX.Window.Layout and AndroidX.Window.Java.Layout: a device with no folding features.
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Util;
using Java.Util.Concurrent;

namespace AndroidX.Window.Layout
{
    public interface IWindowInfoTracker : Android.Runtime.IJavaObject { }

    public class WindowInfoTracker : global::Java.Lang.Object, IWindowInfoTracker
    {
        public static class Companion
        {
            public static IWindowInfoTracker GetOrCreate(Context context) => new WindowInfoTracker();
        }
    }

    public sealed class WindowLayoutInfo : global::Java.Lang.Object
    {
        public IList<IDisplayFeature> DisplayFeatures { get; } = new List<IDisplayFeature>();
    }

    public interface IDisplayFeature : Android.Runtime.IJavaObject
    {
        Rect Bounds { get; }
    }

    public interface IFoldingFeature : IDisplayFeature
    {
        FoldingFeatureState State { get; }
    }

    public sealed class FoldingFeatureState : global::Java.Lang.Object
    {
        private FoldingFeatureState() { }
        public static FoldingFeatureState Flat { get; } = new FoldingFeatureState();
        public static FoldingFeatureState HalfOpened { get; } = new FoldingFeatureState();
    }
}

namespace AndroidX.Window.Java.Layout
{
    /// <summary>The window layout here never changes, so listeners are kept and never called.</summary>
    public class WindowInfoTrackerCallbackAdapter : global::Java.Lang.Object
    {
        public WindowInfoTrackerCallbackAdapter(AndroidX.Window.Layout.IWindowInfoTracker tracker) { }
        /// <summary>
        /// Unlike AndroidX, which reports the current layout once a listener is added, nothing is
        /// ever delivered.
        /// </summary>
        public void AddWindowLayoutInfoListener(Context context, IExecutor executor, IConsumer consumer) { }
        public void RemoveWindowLayoutInfoListener(IConsumer consumer) { }
    }
}
