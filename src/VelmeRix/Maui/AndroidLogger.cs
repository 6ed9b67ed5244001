using Android.Util;
using Newtonsoft.Json;

namespace VelmeRix.Maui;

public class AndroidLogger : ILogger
{
    public const string TAG = "VelmeRix";

    private Action<string> _callback;

    public void SetLogCallback(Action<string> callback)
    {
        _callback = callback;
    }

    /// <summary>
    /// The message always goes to logcat and the callback. crash.log is written only when an
    /// exception is given, ErrorLogToFile is set and the base path is known. debug.log is written
    /// only when an ENABLE_DEBUG file exists.
    /// </summary>
    public void Log(string message, Exception ex = null)
    {
        global::Android.Util.Log.Error(TAG, message);
        _callback?.Invoke(message);
        if (ex != null)
        {
            var m = ex.Message + "\r\n" + ex.StackTrace;
            CombineInnerException(ex, ref m);

            _callback?.Invoke(m);

            global::Android.Util.Log.Error(TAG, m);

            if (ConfigManager.Current.ErrorLogToFile && !string.IsNullOrEmpty(ConfigManager.BASE_PATH))
            {
                File.AppendAllText(Path.Combine(ConfigManager.BASE_PATH, "crash.log"), m + "\r\n");
            }
        }

        if (string.IsNullOrEmpty(ConfigManager.BASE_PATH))
        {
            return;
        }

        if (File.Exists(Path.Combine(ConfigManager.BASE_PATH, "ENABLE_DEBUG")))
        {
            File.AppendAllText(Path.Combine(ConfigManager.BASE_PATH, "debug.log"), message + "\r\n");
        }
    }

    /// <summary>
    /// Appends each nested inner message, outermost first. Only the top-level stack trace is
    /// included.
    /// </summary>
    private void CombineInnerException(Exception ex, ref string message)
    {
        if (ex.InnerException != null)
        {
            message += $"\r\nInnerMessage:{ex.InnerException.Message}\r\n";
            CombineInnerException(ex.InnerException, ref message);
        }
    }
}
