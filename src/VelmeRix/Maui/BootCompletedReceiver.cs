using Android.App;
using Android.Content;

namespace VelmeRix.Maui;

/// <summary>
/// Receives USER_PRESENT, BOOT_COMPLETED and MY_PACKAGE_REPLACED for the running service.
/// </summary>
[BroadcastReceiver]
public class BootCompletedReceiver : BroadcastReceiver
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
        // After boot, an update or an unlock the running service starts its FTP server again if it
        // is not running (it is off when [ime] ftpport is not set).
        if (ServiceContext != null && !ServiceContext.FtpServerRunning)
        {
            ServiceContext.StartFtpServer();
        }
    }
}
