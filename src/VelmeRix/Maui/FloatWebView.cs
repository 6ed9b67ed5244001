/*
 * Shows a web page in a floating popup with a small bar above it: one button opens the current
 * page in an outside app through a view intent, the other closes the popup. GoUrl sizes the popup
 * as a fraction of the screen, shows it or moves it, clears the web view's stored data and then
 * loads the URL. ParentView is the anchor given to ShowAtLocation when the popup is first shown.
 * Key events are passed to the page's own onKeyDown/onKeyUp script functions, and page script can
 * read the night-mode setting through the bridge named androidBridge.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using Microsoft.Maui.ApplicationModel;
using IntentFlags = Android.Content.ActivityFlags;
using Uri = Android.Net.Uri;

namespace VelmeRix.Maui
{
    class FloatWebView : PopupWindow
    {
        private Context _context;
        private WebView _webView;

        public FloatWebView(Context context)
        {
            _context = context;
            InputMethodMode = InputMethod.NotNeeded;
            // Read once here, so later changes to WebViewAutoClose do not affect a popup that
            // already exists.
            OutsideTouchable = ConfigManager.Current.WebViewAutoClose;
            // The popup does not take focus, so key input reaches the page only through OnKeyDown
            // and OnKeyUp.
            Focusable = false;
            Touchable = true;
            ClippingEnabled = false;
            WindowLayoutType = WindowManagerTypes.ApplicationAttachedDialog;

            var root = new LinearLayout(_context);
            root.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            root.SetBackgroundColor(Color.Transparent);
            root.SetClipChildren(false);
            root.Orientation = Orientation.Vertical;

            LinearLayout navLinearLayout = new LinearLayout(_context)
            {
                Orientation = Orientation.Horizontal,
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            };
            Space space = new Space(_context);
            // Zero width with weight 1 lets the spacer fill the leftover width, which pushes the
            // two buttons to the right edge.
            space.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1);
            navLinearLayout.AddView(space);
            var navParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            TextView linkTextView = new TextView(_context);
            linkTextView.LayoutParameters = navParams;
            linkTextView.SetTextSize(Android.Util.ComplexUnitType.Px, 8.0f.Sp2Px());
            linkTextView.Text = " ➚ ";
            linkTextView.Click += (sender, args) => { try 
            {
                var intent = new Intent(Intent.ActionView);
                intent.SetAction(Intent.ActionView);
                // Url is empty before a page loads. Any exception from parsing the URL or starting
                // the activity is caught, so the tap then does nothing.
                Uri uri = Uri.Parse(_webView?.Url);
                // NewTask lets StartActivity work when the context is not an activity.
                intent.SetFlags(IntentFlags.NewTask);
                intent.SetData(uri);
                context.StartActivity(intent);
            } catch (Exception) { } };
            navLinearLayout.AddView(linkTextView);

            TextView closeTextView = new TextView(_context);
            closeTextView.SetTextSize(Android.Util.ComplexUnitType.Px, 8.0f.Sp2Px());
            closeTextView.Text = " × ";
            closeTextView.LayoutParameters = navParams;
            // Dismiss only hides the popup. The next GoUrl shows it again because IsShowing is
            // then false.
            closeTextView.Click += (sender, args) => { Dismiss(); };
            navLinearLayout.AddView(closeTextView);

            root.AddView(navLinearLayout);

            _webView = new WebView(_context);
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                _webView.Settings.MixedContentMode = MixedContentHandling.AlwaysAllow;
            }
            _webView.Settings.CacheMode = CacheModes.NoCache;
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                _webView.Settings.SetAppCacheEnabled(false);
            }

            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;
            _webView.Settings.DatabaseEnabled = true;
            _webView.Settings.LoadWithOverviewMode = true;
            _webView.Settings.UseWideViewPort = true;
            _webView.AddJavascriptInterface(new JsBridge(), "androidBridge");
            // A height of 0 with weight 1 gives the web view all the vertical space below the bar.
            LinearLayout.LayoutParams linearLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 1.0f);
            _webView.LayoutParameters = linearLayoutParams;
            root.AddView(_webView);
            ContentView = root;
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // GoUrl has not yet set Width and Height at this point, so this layout pass uses
                // the values the popup holds when it is built.
                root.Measure(View.MeasureSpec.MakeMeasureSpec(Width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(Height, MeasureSpecMode.Exactly));
                root.Layout(0, 0, Width, Height);
            }
        }

        /// <summary>
        /// Builds a call such as onKeyDown("13"). JSON serialization adds the quotes and escapes
        /// the text, and a null param becomes "". Nothing runs until a page URL exists. The call is
        /// run on the main thread, and script errors are ignored.
        /// </summary>
        private void CallJsMethod(string? functionName, string param)
        {
            var jsCall = functionName + "(" + System.Text.Json.JsonSerializer.Serialize(param ?? "") + ")";
            if (string.IsNullOrEmpty(_webView.Url))
            {
                return;
            }
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    _webView?.EvaluateJavascript(jsCall, null);
                }
                catch (Exception) { }
            });
        }

        public void OnKeyDown(string keyCode)
        {
            CallJsMethod("onKeyDown", keyCode);
        }

        public void OnKeyUp(string keyCode)
        {
            CallJsMethod("onKeyUp", keyCode);
        }

        public View? ParentView { get; set; }

        public void GoUrl(string url)
        {
            // The offsets are stored in dp and turned into pixels. Width and height are stored as
            // fractions of the screen.
            int x = (int)ConfigManager.Current.WebViewX.Dpi2Px();
            int y = (int)ConfigManager.Current.WebViewY.Dpi2Px();
            float widthScale = ConfigManager.Current.WebViewWidthScale;
            float heightScale = ConfigManager.Current.WebViewHeightScale;
            GoUrl(url, x, y, widthScale, heightScale);
        }

        public void GoUrl(string url, int x, int y, float widthScale, float heightScale)
        {
            // For example, a screen 1080 px wide with a scale of 0.5 gives a width of 540.
            Width = (int)(_context.Resources.DisplayMetrics.WidthPixels * widthScale);
            Height = (int)(_context.Resources.DisplayMetrics.HeightPixels * heightScale);
            // A popup that is already showing is moved and resized instead of being shown a second
            // time.
            if (IsShowing)
            {
                Update(x, y, Width, Height);
            }
            else
            {
                ShowAtLocation(ParentView, GravityFlags.Top | GravityFlags.Start, x, y);
            }
            // Clears the last page's form data, history and cache, including disk files, so they
            // do not carry over to the new URL.
            _webView.ClearFormData();
            _webView.ClearHistory();
            _webView.ClearCache(true);
            _webView.LoadUrl(url);
        }

        public class JsBridge : Java.Lang.Object
        {
            /// <summary>
            /// Page script can call this as androidBridge.getNightMode().
            /// </summary>
            [JavascriptInterface]
            [Export("getNightMode")]
            public bool GetNightMode()
            {
                return ConfigManager.Current.IsNightMode;
            }
        }

        public class JsErrorWebChromeClient : WebChromeClient
        {
            /// <summary>
            /// Writes console messages to the app output with their source and line. Returning true
            /// marks each message as handled.
            /// </summary>
            public override bool OnConsoleMessage(ConsoleMessage? consoleMessage)
            {
                Console.WriteLine($"JS错误: {consoleMessage?.Message()} at {consoleMessage?.SourceId()}:{consoleMessage?.LineNumber()}");
                return true;
            }
        }
    }
}
