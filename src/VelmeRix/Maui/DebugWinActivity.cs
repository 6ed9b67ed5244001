/*
 * Opens MainActivity from a separate entry activity, first turning MainActivity's component back
 * on if it is disabled.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using VelmeRix.Maui.Platforms.Android;

namespace VelmeRix.Maui;

[Activity(Name = "VelmeRix.Android.DebugWinActivity", NoHistory = true)]
public class DebugWinActivity : Activity
{
    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        try
        {
            var component = new ComponentName(this.Application?.ApplicationContext, Java.Lang.Class.FromType(typeof(MainActivity)));
            var settings = this.PackageManager.GetComponentEnabledSetting(component);
            // Only the Disabled state is changed and recorded; Default or Enabled goes straight to
            // the launch.
            if (settings == ComponentEnabledState.Disabled)
            {
                // The disabled state is kept in GlobalContext so other code can read it.
                GlobalContext.OriginState = ComponentEnabledState.Disabled;
                // DontKillApp keeps the running process alive while the component state changes.
                this.PackageManager.SetComponentEnabledSetting(component,
                    ComponentEnabledState.Enabled, ComponentEnableOption.DontKillApp);
            }

            var startIntent = new Intent();
            startIntent.SetComponent(component);
            this.StartActivity(startIntent);
        }
        catch (Exception e)
        {
            // MainActivity could not be started: the error is logged and this empty activity closes.
            Android.Util.Log.Error("VelmeRix", e.ToString());
            Finish();
        }
    }
}
