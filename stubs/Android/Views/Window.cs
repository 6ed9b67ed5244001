// Stand-in for Android.Views windows: Window (a decor view with the content frame), its layout params, window manager and input devices.
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;

namespace Android.Views
{
    public enum WindowManagerTypes
    {
        BaseApplication = 1, Application = 2, ApplicationStarting = 3, ApplicationPanel = 1000, ApplicationMedia = 1001,
        ApplicationSubPanel = 1002, ApplicationAttachedDialog = 1003, SystemAlert = 2003, Toast = 2005,
        InputMethod = 2011, InputMethodDialog = 2012, ApplicationOverlay = 2038,
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

        public WindowManagerTypes Type { get; set; } = WindowManagerTypes.Application;
        public int X { get; set; }
        public int Y { get; set; }
        public float Alpha { get; set; } = 1f;
        public GravityFlags Gravity { get; set; }
        public IBinder Token { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        readonly WindowManagerImpl _windowManager = new WindowManagerImpl();
        FrameLayout _decorView;

        public Window(Context context) { Context = context; }

        public Context Context { get; }

        /// <summary>The decor view: a frame holding the content frame (<c>Android.Resource.Id.Content</c>).</summary>
        public View DecorView
        {
            get
            {
                if (_decorView == null)
                {
                    _decorView = new FrameLayout(Context);
                    var content = new FrameLayout(Context) { Id = Android.Resource.Id.Content };
                    _decorView.AddView(content, new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                }
                return _decorView;
            }
        }

        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public IWindowManager WindowManager => _windowManager;

        public void SetStatusBarColor(Color color) { }
        public void SetNavigationBarColor(Color color) { }

        /// <summary>Views added straight to the window manager (overlays), in the order added.</summary>
        sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
        {
            readonly List<View> _views = new List<View>();

            /// <summary>
            /// These views are only kept in a list and are never measured, laid out or drawn,
            /// unlike Android, which shows them as windows.
            /// </summary>
            public void AddView(View view, ViewGroup.LayoutParams @params)
            {
                view.LayoutParameters = @params;
                _views.Add(view);
            }

            public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) => view.LayoutParameters = @params;
            public void RemoveView(View view) => _views.Remove(view);
            public void RemoveViewImmediate(View view) => _views.Remove(view);
        }
    }

    public class InputDevice : Java.Lang.Object
    {
        InputDevice(int id) { Id = id; }

        public int Id { get; }

        /// <summary>Device ids below 0 are the virtual keyboard (<c>KeyCharacterMap.VIRTUAL_KEYBOARD</c> is -1).</summary>
        public bool IsVirtual => Id < 0;

        /// <summary>
        /// Any id gives a device here, unlike Android, which returns null for an unknown id.
        /// </summary>
        public static InputDevice GetDevice(int id) => new InputDevice(id);
    }
}
