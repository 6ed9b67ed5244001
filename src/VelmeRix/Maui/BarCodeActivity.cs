/*
 * Scans one barcode on a background task, sends the decoded text to CommonMessageReceiver as a
 * broadcast, then closes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using ZXing;
using ZXing.Mobile;

namespace VelmeRix.Maui;

[Activity(Label = "BarCodeActivity", NoHistory = true, Exported = false,
    ScreenOrientation = ScreenOrientation.Portrait, ResizeableActivity = true)]
public class BarCodeActivity : AppCompatActivity
{
    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        Microsoft.Maui.ApplicationModel.Platform.Init(Application);
        var scanner = new MobileBarcodeScanner();
        // OnCreate returns without waiting for the scan, and Finish runs on that task whether or
        // not a code was read.
        Task.Run(async () =>
        {
            var result = await scanner.Scan(new MobileBarcodeScanningOptions
            {
                AutoRotate = false,
                DisableAutofocus = false,
                TryHarder = true,
                UseNativeScanning = true,
            });
            // A cancelled scan gives no text, so nothing is broadcast.
            if (result?.Text != null)
            {
                var intent = new Intent("com.velmerix.result.barcode");
                // Naming the receiver's component makes the broadcast explicit, so only
                // CommonMessageReceiver gets it.
                intent.SetComponent(new ComponentName(global::Android.App.Application.Context,
                    Java.Lang.Class.FromType(typeof(CommonMessageReceiver))));

                intent.PutExtra("barcode", result.Text);
                SendBroadcast(intent);
                // Only the text length is logged, not its content.
                ConfigManager.Logger?.Log($"获取到二维码:{result.Text.Length}...");
            }

            Finish();
        });
    }
}
