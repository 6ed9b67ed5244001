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
    /// <summary>A renderer made by the platform layer; nothing here sets its element or control.</summary>
    public abstract class ViewRenderer<TView, TPlatformView> : Java.Lang.Object
        where TView : Microsoft.Maui.Controls.View
        where TPlatformView : Android.Views.View
    {
        protected ViewRenderer(Context context) { Context = context; }
        protected Context Context { get; }
        public TPlatformView Control { get; protected set; }
        protected virtual void OnElementChanged(Microsoft.Maui.Controls.Platform.ElementChangedEventArgs<TView> e) { }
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
