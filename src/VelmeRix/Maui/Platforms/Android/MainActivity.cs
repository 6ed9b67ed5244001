/*
 * Gates app startup on permissions. OnCreate first sends the user to the overlay settings screen
 * (request 1) if overlays are not allowed. OnActivityResult then rechecks overlay access and runs
 * CheckPermission, which asks for the runtime permissions. OnRequestPermissionsResult opens
 * DebugWinActivity after a grant. OnCreate also publishes the activity and a document-tree picker
 * launcher through GlobalContext.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views.InputMethods;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Android.Provider;
using Android.Net;
using AndroidX.Activity.Result.Contract;
using VelmeRix.Maui.Pages;

namespace VelmeRix.Maui.Platforms.Android;

/// <summary>
/// The listed configuration changes do not recreate the activity, so OnCreate and its permission
/// flow do not rerun on rotation or theme changes.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density, NoHistory =true)]
public class MainActivity : MauiAppCompatActivity
{
    // Runtime permissions only: INTERNET is granted at install and SYSTEM_ALERT_WINDOW through the overlay screen.
    string[] permissions = new string[] { global::Android.Manifest.Permission.WriteExternalStorage, global::Android.Manifest.Permission.ReadExternalStorage ,
        global::Android.Manifest.Permission.ReadPhoneState };

    /// <summary>
    /// Used only by OnRequestPermissionsResult. The loop variable of the same name in
    /// CheckPermission hides it.
    /// </summary>
    private string permission = global::Android.Manifest.Permission.ReadExternalStorage;
    private Handler _handler;
    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        GlobalContext.CurrentActivity = this;
        // Registered in OnCreate because AndroidX requires result launchers to be registered
        // before the activity is started.
        GlobalContext.OpenTreeLauncher = RegisterForActivityResult(new ActivityResultContracts.OpenDocumentTree(), new SyncSettingPage.OpenTreeResult());

        if (Settings.CanDrawOverlays(Application) == false)
        {
            Intent intent = new Intent(Settings.ActionManageOverlayPermission,
            global::Android.Net.Uri.Parse("package:" + PackageName));
            // If no activity can handle the intent, neither the settings screen nor
            // CheckPermission runs.
            if (intent.ResolveActivity(PackageManager) != null)
            {
                StartActivityForResult(intent, 1);
            }
        }
        else
        {
            CheckPermission();
        }
    }

    void CheckPermission()
    {
        bool result = false;

        // Stops at the first missing permission, but RequestPermissions asks for the whole array
        // at once.
        foreach (var permission in permissions)
        {
            if (CheckSelfPermission(permission) != global::Android.Content.PM.Permission.Granted)
            {
                // A true rationale means the permission was denied before, so the app settings
                // page opens instead of another prompt.
                if (ShouldShowRequestPermissionRationale(permission) == false)
                {
                    result = true;
                    RequestPermissions(permissions, 1);
                    break;
                }
                else
                {
                    result = true;
                    AppInfo.Current.ShowSettingsUI();
                    break;
                }
            }

        }
   
        // When every listed permission is already granted nothing more starts: DebugWinActivity, which starts this
        // activity again, is opened only after a grant (OnRequestPermissionsResult).
    }

    protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
    {
        //ACTION_MANAGE_OVERLAY_PERMISSION 요청에 대한 결과를 리턴했을 때
        if (requestCode == 1)
        {
            if (_handler == null)
            {
                _handler = new Handler(Looper.MainLooper);
            }
            // Rechecks on the main thread after 500 ms. If overlays are still not allowed, the
            // flow ends here.
            _handler.PostDelayed(() =>
            {


                if (Settings.CanDrawOverlays(Application) == true)
            {
                    CheckPermission();
                }
            }, 500);
        }
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
    {
        // Only the first result is checked: WriteExternalStorage alone being granted is enough to
        // open DebugWinActivity.
        if (grantResults.Length > 0 && grantResults[0] == global::Android.Content.PM.Permission.Granted)
        {
            Intent intent = new Intent(this, typeof(DebugWinActivity));
            StartActivity(intent);
        }
        else
        {
            if (ShouldShowRequestPermissionRationale(permission) == false)
            {
                AppInfo.Current.ShowSettingsUI();
            }
        }


    }
}
