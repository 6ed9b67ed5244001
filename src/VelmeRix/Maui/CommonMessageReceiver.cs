using Android.App;
using Android.Content;

namespace VelmeRix.Maui;

/// <summary>
/// Receives the barcode (com.velmerix.result.barcode) and OCR (com.velmerix.result.ocr) results
/// for the running service. Declared in the manifest because the barcode broadcast names this class.
/// </summary>
[BroadcastReceiver]
public class CommonMessageReceiver : BroadcastReceiver
{
    private static InputService _serviceContext;

    /// <summary>
    /// Static behind the instance property, so the instance Android creates from the manifest
    /// reaches the service that the running service's own instance was given.
    /// </summary>
    public InputService ServiceContext
    {
        get => _serviceContext;
        set => _serviceContext = value;
    }

    public override void OnReceive(Context context, Intent intent)
    {
        // The barcode text comes in the "barcode" extra, the OCR text in "ocr".
        var text = intent?.Action switch
        {
            "com.velmerix.result.barcode" => intent.GetStringExtra("barcode"),
            "com.velmerix.result.ocr" => intent.GetStringExtra("ocr"),
            _ => null,
        };
        if (!string.IsNullOrEmpty(text))
        {
            ServiceContext?.PushString(text);
        }
    }
}
