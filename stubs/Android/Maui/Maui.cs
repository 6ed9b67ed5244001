// Stand-in for the Android-only MAUI types: MauiApplication, MauiAppCompatActivity, AndroidLifecycle, the compatibility
// TableView renderers, Platform.Init and Color.ToPlatform.
using System.Linq;
using Android.Content;
using MauiTableView = Microsoft.Maui.Controls.TableView;

namespace Microsoft.Maui
{
    /// <summary>The Android application that builds the MAUI app when Android creates it.</summary>
    public abstract class MauiApplication : Android.App.Application
    {
        protected MauiApplication(System.IntPtr handle, Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership) { }

        public static MauiApplication Current { get; private set; }
        public System.IServiceProvider Services { get; private set; }

        protected abstract Microsoft.Maui.Hosting.MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            Current = this;
            Services = CreateMauiApp().Services;
            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
    }
}

namespace Microsoft.Maui.LifecycleEvents
{
    public static class AndroidLifecycle
    {
    }
}

namespace Microsoft.Maui.Platform
{
    public static class ColorExtensions
    {
        public static Android.Graphics.Color ToPlatform(this Microsoft.Maui.Graphics.Color color)
            => Android.Graphics.Color.Argb((int)(color.Alpha * 255), (int)(color.Red * 255), (int)(color.Green * 255), (int)(color.Blue * 255));
    }
}

namespace Microsoft.Maui.Controls.Handlers.Compatibility
{
    /// <summary>
    /// A renderer made by the platform layer, and MAUI's handler of its element (so it can be registered with AddHandler):
    /// setting the element calls OnElementChanged; nothing here makes its control, so it draws nothing.
    /// </summary>
    public abstract class ViewRenderer<TView, TPlatformView> : Java.Lang.Object, IViewHandler
        where TView : Microsoft.Maui.Controls.View
        where TPlatformView : Android.Views.View
    {
        protected ViewRenderer(Context context) { Context = context; }
        protected Context Context { get; }
        public TPlatformView Control { get; protected set; }
        public TView Element { get; private set; }
        protected virtual void OnElementChanged(Microsoft.Maui.Controls.Platform.ElementChangedEventArgs<TView> e) { }

        IMauiContext mauiContext;
        IMauiContext IElementHandler.MauiContext => mauiContext;
        void IElementHandler.SetMauiContext(IMauiContext context) => mauiContext = context;
        IElement IElementHandler.VirtualView => Element;
        IView IViewHandler.VirtualView => Element;
        object IElementHandler.PlatformView => Control;
        void IElementHandler.SetVirtualView(IElement view)
        {
            var old = Element;
            Element = (TView)view;
            OnElementChanged(new Microsoft.Maui.Controls.Platform.ElementChangedEventArgs<TView>(old, Element));
        }
        void IElementHandler.UpdateValue(string property) { }
        void IElementHandler.Invoke(string command, object args) { }
        void IElementHandler.DisconnectHandler() { }
        bool IViewHandler.HasContainer { get; set; }
        object IViewHandler.ContainerView => null;
        Microsoft.Maui.Graphics.Size IViewHandler.GetDesiredSize(double widthConstraint, double heightConstraint) => Microsoft.Maui.Graphics.Size.Zero;
        void IViewHandler.PlatformArrange(Microsoft.Maui.Graphics.Rect frame) { }
    }

    public class TableViewRenderer : ViewRenderer<MauiTableView, Android.Widget.ListView>
    {
        public TableViewRenderer(Context context) : base(context) { }

        protected virtual TableViewModelRenderer GetModelRenderer(Android.Widget.ListView listView, MauiTableView view)
            => new TableViewModelRenderer(Context, listView, view);
    }

    public class TableViewModelRenderer : Java.Lang.Object
    {
        private readonly MauiTableView view;

        public TableViewModelRenderer(Context context, Android.Widget.ListView listView, MauiTableView view) { this.view = view; }

        public virtual Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent) => convertView;

        // Rows are the cells of all sections in order.
        protected Microsoft.Maui.Controls.Cell GetCellForPosition(int position)
            => view.Root.SelectMany(section => section).ElementAtOrDefault(position);
    }
}

/// <summary>Android's Platform.Init(Application) as a static extension of MAUI's Platform class (global, so every caller sees it).</summary>
public static class MauiPlatformAndroidExtensions
{
    extension(Microsoft.Maui.ApplicationModel.Platform)
    {
        public static void Init(Android.App.Application application) { }
    }
}
