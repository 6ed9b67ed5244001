// Stand-in for Android.Webkit: a WebView that loads nothing, keeps its URL and records the scripts it is asked to run.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public enum CacheModes { Default = -1, Normal = 0, CacheElseNetwork = 1, NoCache = 2, CacheOnly = 3 }

    public enum MixedContentHandling { AlwaysAllow = 0, NeverAllow = 1, CompatibilityMode = 2 }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    public interface IValueCallback : IJavaObject
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class ConsoleMessage : Java.Lang.Object
    {
        readonly string _message, _sourceId;
        readonly int _lineNumber;

        public ConsoleMessage(string message, string sourceId, int lineNumber)
        {
            _message = message;
            _sourceId = sourceId;
            _lineNumber = lineNumber;
        }

        public string Message() => _message;
        public string SourceId() => _sourceId;
        public int LineNumber() => _lineNumber;
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;
    }

    public class WebSettings : Java.Lang.Object
    {
        public CacheModes CacheMode { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }

        public void SetAppCacheEnabled(bool flag) { }
    }

    public class WebView : ViewGroup
    {
        readonly Dictionary<string, Java.Lang.Object> _interfaces = new Dictionary<string, Java.Lang.Object>();

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }

        /// <summary>Stub-only: every script run through EvaluateJavascript or a "javascript:" URL, in order.</summary>
        public List<string> Scripts { get; } = new List<string>();

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => _interfaces[interfaceName] = obj;
        /// <summary>
        /// Nothing is cleared here, unlike Android.
        /// </summary>
        public void ClearCache(bool includeDiskFiles) { }
        public void ClearFormData() { }
        public void ClearHistory() { }

        /// <summary>
        /// The callback is never called here, unlike Android, which passes it the script's result.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => Scripts.Add(script);

        public void LoadUrl(string url)
        {
            if (url != null && url.StartsWith("javascript:", StringComparison.Ordinal))
                Scripts.Add(url.Substring("javascript:".Length));
            else
                Url = url;
        }
    }
}
