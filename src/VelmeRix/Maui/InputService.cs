/*
 * Runs an Android input method service that turns typed codes into committed text. Public
 * composition methods grow or shrink _buffer, ProcessSearch asks the shared ImeEngine.Current for
 * candidates and may commit automatically, and PushScreen commits a choice through
 * CurrentInputConnection and records it in HistoryInput. OnCreate and OnInitializeInterface
 * register receivers and load ini overrides, clipboard and SMS hooks, a Jint engine and a loopback
 * FTP server; OnStartInputView then picks the keyboard and embed mode for each editor. _embedType
 * places the pending code: 0 in the floating candidate view, 1 as composing text, 2 by composing
 * the first candidate instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.InputMethodServices;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Util;
using AndroidX.RecyclerView.Widget;
using AndroidX.Window.Java.Layout;
using AndroidX.Window.Layout;
using Java.Util.Concurrent;
using Jint;
using Microsoft.Maui.ApplicationModel;
using VelmeRix.Maui.Common;
using VelmeRix.Maui.Platforms.Android.Common;
using VelmeRix.Maui.Platforms.Common;
using Zhaobang.FtpServer;
using Zhaobang.FtpServer.Authenticate;
using Zhaobang.FtpServer.Connections;
using Zhaobang.FtpServer.File;
using Application = Microsoft.Maui.Controls.Application;
using ApplicationWindow = Android.Views.Window;
using InputTypes = Android.Text.InputTypes;

namespace VelmeRix.Maui
{
    [Service(Name = "VelmeRix.Android.InputService")]
    public partial class InputService : InputMethodService, IConsumer
    {
        #region 变量定义

        /// <summary>
        /// Created in OnCreate with this service; every key event not consumed by the checks in
        /// OnKeyDown and OnKeyUp is passed to its DealKeyEvent, whose out flag becomes the return
        /// value that tells Android whether the key was used.
        /// </summary>
        private KeyEventHandler _keyEventHandler;
        /// <summary>
        /// Embed mode overrides from the [embed] section of the scheme ini, keyed by package name
        /// or by the lowercased "package#fieldId" string; OnStartInputView applies the package
        /// entry first and the field entry second, so a field entry wins.
        /// </summary>
        private Dictionary<string, int> _embedTypes = new Dictionary<string, int>();
        /// <summary>
        /// Keyboard overrides from [keyboardtype], keyed like _embedTypes; each value is an index
        /// into KeyboardLoader.KeyboardTypes, and negative values are skipped so the automatically
        /// chosen keyboard stays.
        /// </summary>
        private Dictionary<string, int> _keyboardTypes = new Dictionary<string, int>();
        /// <summary>
        /// Quick texts from [quicktext], looked up only by the lowercased "package#fieldId" string;
        /// a value other than empty or "-1" is offered as a single candidate when a session starts
        /// and nothing else was offered.
        /// </summary>
        private Dictionary<string, string> _quickTexts = new Dictionary<string, string>();
        /// <summary>
        /// Four per-package lists from [usedassisttype] to [usedassisttype3]; each value is numbers
        /// joined by '+', parsed into a byte array for the matching
        /// ConfigManager.Current.UsedAssistTypes property, so "1+3" becomes {1, 3}.
        /// </summary>
        private Dictionary<string, string> _usedassisttype = new Dictionary<string, string>();
        private Dictionary<string, string> _usedassisttype1 = new Dictionary<string, string>();
        private Dictionary<string, string> _usedassisttype2 = new Dictionary<string, string>();
        private Dictionary<string, string> _usedassisttype3 = new Dictionary<string, string>();
        /// <summary>
        /// Per-package values from [directhandler], copied into _directHandler when an editor from
        /// that package starts; packages without an entry keep the value left by the previous
        /// editor.
        /// </summary>
        private Dictionary<string, int> _directKeyHandler = new Dictionary<string, int>();
        /// <summary>
        /// Registered in OnInitializeInterface only when READ_SMS is granted, and unregistered in
        /// OnDestroy if it was created.
        /// </summary>
        private SmsContentObserver _smsContentObserver;
        /// <summary>
        /// Both receivers are registered in OnCreate and unregistered in OnDestroy; each gets this
        /// service through its ServiceContext property.
        /// </summary>
        private BootCompletedReceiver bootCompletedReceiver;
        private CommonMessageReceiver messageReceiver;
        /// <summary>
        /// Wraps the window-info tracker for this service; its listener delivers fold state to
        /// Accept and is removed in OnDestroy.
        /// </summary>
        private WindowInfoTrackerCallbackAdapter wit;
        /// <summary>
        /// Set by Accept from the last folding feature reported; OnStartInputView uses it in
        /// portrait to switch to keyboard types 8 and 9.
        /// </summary>
        private bool isDualMode;
        private bool _checkGref = true;
        /// <summary>
        /// Reflection handle to the static dumpReferenceTables method of dalvik.system.VMDebug,
        /// looked up when the instance is constructed; DumpGlobalRefTable invokes it with a null
        /// target and the empty argument array below.
        /// </summary>
        private Java.Lang.Reflect.Method dumpGREFTableMethod = Java.Lang.Class.ForName("dalvik.system.VMDebug").GetDeclaredMethod("dumpReferenceTables");
        private Java.Lang.Object[] args = new Java.Lang.Object[0];
        /// <summary>
        /// The What value that _msgHandler reacts to; messages carrying any other What are ignored.
        /// </summary>
        private const int MSG_RECEIVE_SMS = 1001;
        private Handler _msgHandler;
        private bool _started = false;
        /// <summary>
        /// Static, so one clipboard manager is shared by every instance; the script functions,
        /// Paste, Cut, clip sync and the message handler test it for null before use.
        /// </summary>
        private static ClipboardManager _manager;
        /// <summary>
        /// Text of the most recent message delivered to _msgHandler; OnStartInputView offers it as
        /// a quick paste while it is set, and a background task empties it 60 seconds after
        /// arrival.
        /// </summary>
        private string _currentCode;
        /// <summary>
        /// Script engine with the host functions added in OnInitializeInterface; DealLeadNumber
        /// evaluates arithmetic through it and ExecuteCode runs any script text passed in.
        /// </summary>
        private Jint.Engine _jsEngine;
        /// <summary>
        /// Token source and continuation task of the running FTP server; StartFtpServer replaces
        /// both, while ReStartFtpServer and StopFtpServer cancel the token and then block on the
        /// task.
        /// </summary>
        private CancellationTokenSource _ftpTokenSource;
        private Task _ftpTask;
        /// <summary>
        /// Reused buffers for cursor tracking: content width and height and the decor view's screen
        /// origin are filled by UpdateDecorLocation, and anchorPosition holds the points (x,
        /// bottom) and (x, top) of the insertion marker that OnUpdateCursorAnchorInfo maps in
        /// place.
        /// </summary>
        private float[] contentSize = new float[2];
        private float[] decorLocation = new float[2];
        private int[] decorLocationInt = new int[2];
        private float[] anchorPosition = new float[4];
        /// <summary>
        /// Time of the last clipboard change event seen, including ignored ones; used to drop
        /// events arriving within 200 ms of the previous one.
        /// </summary>
        private DateTime _lastClipTimestamp;
        /// <summary>
        /// Keyboard index handed to ToggleKeyBoard and used to index KeyboardLoader.Keyboards in
        /// ResetMainViewSize, so it must stay a valid index into both.
        /// </summary>
        private int _keyboardIndex;
        /// <summary>
        /// Embed mode for the current editor: 0 shows the pending code in the floating candidate
        /// view, 1 sets it as composing text, 2 composes the first candidate; other values skip
        /// those displays.
        /// </summary>
        private int _embedType;
        /// <summary>
        /// _packageDebugInfo is the lowercased "package#fieldId" of the current editor;
        /// _cmdInputCmd holds the command text returned by ZhiTongCommand.ProcessCommand, and a
        /// non-empty value makes PushScreen empty the buffer afterwards.
        /// </summary>
        private string _packageDebugInfo, _cmdInputCmd = "";
        /// <summary>
        /// Recent symbol keystrokes with their times; AdjustPairSymbol and DealPairSymbol read its
        /// entries to detect quick repeats and open/close alternation, and clear it when a sequence
        /// ends.
        /// </summary>
        private List<SymbolInputModel> _prevSymbol = new List<SymbolInputModel>();
        /// <summary>
        /// Characters removed by DeleteOneChar, restored last-in-first-out by RecoverOneChar and
        /// dropped by ClearDeleteList.
        /// </summary>
        private Stack<string> _deleteChars = new Stack<string>();
        /// <summary>
        /// When 0, Move sends no arrow key toward an edge of the text (nothing before the cursor
        /// for up or left, nothing after for down or right) unless text is selected; any other
        /// value sends the arrow key without that check.
        /// </summary>
        private int _directHandler;
        /// <summary>
        /// Y of the last finger-down on detailView; DetailViewOnTouch compares it with the lift
        /// position to tell a tap from a scroll.
        /// </summary>
        private float _touchY;
        /// <summary>
        /// Number of characters requested on each side of the cursor by DeleteLine and SelectLine;
        /// text farther away than this is not read.
        /// </summary>
        private const int MAX_LENGTH = 60000;
        /// <summary>
        /// True while _inputView is attached straight to the window manager as the landscape
        /// floating panel; each path here that detaches it calls RemoveViewImmediate and resets the
        /// flag, and OnStartInputView uses it to decide whether to rebuild the docked view.
        /// </summary>
        private bool _added;

        public const string TAG = "VelmeRix";
        /// <summary>
        /// Static views filled by InflatInputView from the keyboard_view layout; _candiView is the
        /// keyboard with its candidate bar, and a null _candiView is what makes the code show
        /// candidates in _floatCandiView instead.
        /// </summary>
        private static KeyBoardCustomView _candiView;
        private static ParticleEffectView _particleView;
        private static BacklightView _backlightView;
        private static View _inputView;
        /// <summary>
        /// The IME window's decor view and its content child, captured in OnCreate; they anchor the
        /// floating candidate and web views and supply sizes for cursor tracking.
        /// </summary>
        private View _decorView, _contentView;
        /// <summary>
        /// Floating candidate view, rebuilt by CreateInputView each time it runs and anchored
        /// either to the decor and content views or, for the soft keyboard, to _inputView.
        /// </summary>
        private FloatCandiView _floatCandiView;
        private FloatWebView _floatWebView;
        /// <summary>
        /// Cleared in OnFinishInputView so the first cursor update of the next session measures the
        /// decor view again.
        /// </summary>
        private bool decorLocationUpdated;
        /// <summary>
        /// The code typed so far and not yet committed; empty means nothing is being composed.
        /// Several methods also reuse it briefly to hold the text about to be committed.
        /// </summary>
        private string _buffer;
        /// <summary>
        /// Set once a digit follows the leader key "'"; while set, further input is appended and
        /// handed to DealLeadNumber instead of ProcessSearch, until a push or a backspace down to
        /// "'" clears it.
        /// </summary>
        private bool _numberAfterLead;
        /// <summary>
        /// _newKeyMode is set when a command push asked for cleaning and makes the next
        /// ProcessSearch clear HistoryInput; _keepLeaderMode is raised only around the PushScreen
        /// call in DingChar so ResetImeEngineState keeps the leader-key state.
        /// </summary>
        private bool _newKeyMode, _keepLeaderMode;
        /// <summary>
        /// Auto-word candidate that ProcessSearch appended from HistoryInput; PushScreen compares
        /// the chosen item with it by reference and, on a match, saves it to the auto-word file.
        /// </summary>
        private MaBiaoItem _autoWordItem;
        /// <summary>
        /// Text removed by DeleteContent, DeleteAll or DeleteLine; RecoverLastDelete commits it
        /// once and then empties it.
        /// </summary>
        private string _preDeleteContent;
        /// <summary>
        /// Sublayout and its children, looked up again each time ShowView shows the sublayout, so
        /// they belong to the current _inputView.
        /// </summary>
        private View _sublayout;
        private LinearLayout hostView;
        private RecyclerView tabView;
        private LinearLayout menuView;
        private RecyclerView detailView;
        private DividerItemDecoration _lineDecoration;
        /// <summary>
        /// Item decorations created on first use for their sublayout type and reused afterwards by
        /// AddItemDecoration.
        /// </summary>
        private CustomDecoration _clipDecoration, _symbolDecoration, _allCandiDecoration, _spiltClipDecoration;
        private DragSelectTouchListener _touchListener;
        private SubLayoutType _layoutType;
        /// <summary>
        /// Item touch helper of the current sublayout list, detached from its RecyclerView by
        /// DisposeSubLayout.
        /// </summary>
        public ItemTouchHelper CurrentItemTouchHelper { get; private set; }
        private CandiItemView<KeyValuePair<string, string>> _preCheckedTab;

        #endregion

        #region 按键处理

        /// <summary>
        /// Hardware keyboard: a Back key from a virtual input device is left to the system, and if
        /// floating candidates are off for hardware keys the soft input view is swapped for the
        /// float host before the key goes to _keyEventHandler. Soft keyboard: Back or Escape while
        /// the view is shown hides it and is consumed; otherwise Back, Escape and Home are left to
        /// the system and other keys go to the handler.
        /// </summary>
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (IsHardwareKeyboard)
            {
                //【1】硬键盘
                //去掉屏蔽Android12处理方式了, 因为查过资料当一个Device-Id的值为-1即设备虚拟的时候，表示与键盘映射的虚拟组合键，处理下特殊按键，即返回键处理
                if (InputDevice.GetDevice(e.DeviceId).IsVirtual)
                {
                    if (keyCode == Keycode.Back)
                    {
                        return false;
                    }
                }
                // Runs only while a soft input view still exists, so the switch to the float host
                // happens once; afterwards _inputView is null and keys go straight to the handler.
                if (!ConfigManager.Current.HardwareFloat && _inputView != null)
                {
                    this.SetHardwareFloatView();
                    _inputView?.Dispose();
                    _inputView = null;
                    _candiView?.Dispose();
                    _candiView = null;
                }
                _keyEventHandler.DealKeyEvent(keyCode, e, out bool handled);
                return handled;
            }
            //【2】软键盘处理返回键和ESC键
            //2.2 关闭按键
            if ((keyCode == Keycode.Back || keyCode == Keycode.Escape) && IsInputViewShown)
            {
                HideInputWin();
                return true;
            }
            // Reached when the input view is not shown or the key is neither Back nor Escape.
            switch (keyCode)
            {
                case Keycode.Back:
                case Keycode.Escape:
                case Keycode.Home:
                    return false;
                default:
                    _keyEventHandler.DealKeyEvent(keyCode, e, out var handled);
                    return handled;
            }
        }

        /// <summary>
        /// Clears any shown float candidates, unhooks the float view from the decor and content
        /// anchors and makes the host view it creates the IME's input view. Does nothing when no
        /// float view exists yet.
        /// </summary>
        private void SetHardwareFloatView()
        {
            CleanFloatCandi();
            if (_floatCandiView != null)
            {
                _floatCandiView.LocationView = null;
                _floatCandiView.ParentView = null;
                var inputView = _floatCandiView.CreateHostView(this, this);
                SetInputView(inputView);
            }
        }

        /// <summary>
        /// Same routing as OnKeyDown without the hide step; with the soft keyboard, Back, Escape
        /// and Home key-ups return false even when the key-down hid the window.
        /// </summary>
        public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (IsHardwareKeyboard)
            {
                //去掉屏蔽Android12处理方式了, 因为查过资料当一个Device-Id的值为-1即设备虚拟的时候，表示与键盘映射的虚拟组合键，处理下特殊按键，即返回键处理
                if (InputDevice.GetDevice(e.DeviceId).IsVirtual)
                {
                    if (keyCode == Keycode.Back)
                    {
                        return false;
                    }
                }
                _keyEventHandler.DealKeyEvent(keyCode, e, out var handled);
                return handled;
            }
            switch (keyCode)
            {
                case Keycode.Back:
                case Keycode.Escape:
                case Keycode.Home:
                    return false;
                default:
                    _keyEventHandler.DealKeyEvent(keyCode, e, out var handled);
                    return handled;
            }
        }
        internal KeyBoardCustomView CandiView => _candiView;

        internal string CurrentInputBuffer => _buffer;

        #endregion

        #region 应用窗口尺寸变化

        /// <summary>
        /// Returns an executor that posts to the main looper, so fold-state callbacks reach Accept
        /// on the UI thread.
        /// </summary>
        IExecutor runOnUiThreadExecutor()
        {
            return new MyExecutor();
        }

        public bool IsDualMode => isDualMode;

        /// <summary>
        /// 接受应用窗口尺寸变化
        /// </summary>
        /// <param name="newLayoutInfo"></param>
        public void Accept(Java.Lang.Object? newLayoutInfo)
        {
            //LayoutState.FlAT为打开状态 Half_open 为半开，在为合上关闭状态时 
            var layoutInfo = (WindowLayoutInfo)newLayoutInfo;
            // An empty feature list means no fold is reported, so dual mode is off. Otherwise each
            // feature overwrites isDualMode and the last one decides: a single Flat folding
            // feature gives true, a half-opened one false.
            if (layoutInfo.DisplayFeatures.Count == 0)
            {
                isDualMode = false;
                return;
            }

            foreach (var item in layoutInfo.DisplayFeatures)
            {
                Log.Info(TAG, "Bounds:" + item.Bounds);
                // Features that are not folding features give null here and turn dual mode off
                // before the loop moves on.
                var fea = item.JavaCast<IFoldingFeature>();
                if (fea == null)
                {
                    isDualMode = false;
                    continue;
                }
                //FlAT为打开状态 Half_open 为半开，在为合上关闭状态时 
                isDualMode = fea.State == FoldingFeatureState.Flat;
            }
        }
        #endregion
        #region OnCreate, OnDestroy
        /// <summary>
        /// Wires the service once per creation: captures the IME window views, starts listening for
        /// fold state, builds the key handler and registers the two broadcast receivers. A Java
        /// exception anywhere in the block skips the remaining steps without any log.
        /// </summary>
        public override void OnCreate()
        {
            try
            {
                base.OnCreate();
                // Window is the IME's dialog; the null-conditional chain leaves _decorView and
                // _contentView null when no decor view is available.
                _decorView = Window?.Window?.DecorView;
                if (_decorView != null)
                {
                    _contentView = _decorView.FindViewById(Android.Resource.Id.Content); //内容变化，不包含插入的视图
                }
                StopSelf();
                // The listener is registered with this service as context and as the IConsumer
                // whose Accept receives each layout, run through the main-looper executor.
                wit = new WindowInfoTrackerCallbackAdapter(WindowInfoTracker.Companion.GetOrCreate(this));
                wit.AddWindowLayoutInfoListener(this, this.runOnUiThreadExecutor(), this);
                _keyEventHandler = new KeyEventHandler(this);

                //开机广播处理
                bootCompletedReceiver = new BootCompletedReceiver();
                bootCompletedReceiver.ServiceContext = this;
                // User unlock, boot completion and replacement of this app's package all go to the
                // same receiver.
                var filter = new IntentFilter();
                filter.AddAction(Intent.ActionUserPresent);
                filter.AddAction(Intent.ActionBootCompleted);
                filter.AddAction(Intent.ActionMyPackageReplaced);
                this.RegisterReceiver(bootCompletedReceiver, filter);

                //ocr广播处理
                messageReceiver = new CommonMessageReceiver();
                messageReceiver.ServiceContext = this;
                // Result intents for OCR and barcode scans are routed to CommonMessageReceiver;
                // the action strings must match what the sender broadcasts.
                var resultFilter = new IntentFilter();
                resultFilter.AddAction("com.velmerix.result.ocr");
                resultFilter.AddAction("com.velmerix.result.barcode");
                this.RegisterReceiver(messageReceiver, resultFilter);
            }
            catch (Java.Lang.Exception lex)
            {

            }
        }

        /// <summary>
        /// Cancels the server token and blocks until the continuation attached in StartFtpServer
        /// has run, so _started is false when it returns. Expects the server to have been started
        /// before.
        /// </summary>
        private void StopFtpServer()
        {
            _ftpTokenSource.Cancel();
            Task.WaitAll(_ftpTask);
        }

        /// <summary>
        /// Tears down in order: FTP stop on a worker thread, fold listener removal, a hide request
        /// when another IME became default, state resets, clipboard unhook and receiver and
        /// observer unregistration. Only Java exceptions are caught.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            try
            {
                if (_ftpTokenSource != null)
                {
                    // Runs the blocking StopFtpServer on the thread pool, so OnDestroy does not
                    // wait for the server to stop.
                    Task.Run(StopFtpServer);
                }
            }
            catch (Java.Lang.Exception fex)
            {

            }
            // Removes the fold listener added in OnCreate.
            if (wit != null)
            {
                wit.RemoveWindowLayoutInfoListener(this);
            }

            try
            {
                _checkGref = false;
                // The setting holds "package/component" of the default IME; only the part before
                // the first '/' is compared with this app's package, ignoring case. An empty
                // setting or another package leads to a hide request that applies only if the
                // window was shown implicitly.
                var defaultInputMethod = Android.Provider.Settings.Secure.GetString(ContentResolver, Android.Provider.Settings.Secure.DefaultInputMethod);
                if (string.IsNullOrEmpty(defaultInputMethod) || (defaultInputMethod.Split('/')[0].ToLower() != AppInfo.Current.PackageName.ToLower()))
                {
                    ConfigManager.Logger?.Log("OnDestory -> normal: "+defaultInputMethod+"-"+AppInfo.Current.PackageName.ToLower(), null);
                    //2023-09-25 华为主页面上去掉输入法,会重启输入法
                    RequestHideSelf(HideSoftInputFlags.ImplicitOnly);
                }

                // EmptyCutter.Release runs only for EmptyAction 2, while EmptyCutter.Init runs
                // without condition in OnInitializeInterface.
                if (ConfigManager.Current.EmptyAction == 2)
                {
                    EmptyCutter.Release();
                }
                // Keyboard, loader and config state are reset and a collection is forced before
                // the sync tools close.
                _candiView?.ResetToDefaultState();
                KeyboardLoader.ResetState();
                ConfigManager.Current.Clear();
                GC.Collect();
                SyncClipTools.Close();
                CrossInputTools.Close();
                // _manager is static and outlives this instance, so the handler is removed here;
                // otherwise the destroyed service would keep receiving clipboard events.
                if (_manager != null)
                    _manager.PrimaryClipChanged -= ManagerOnPrimaryClipChanged;
                if (bootCompletedReceiver != null)
                {
                    UnregisterReceiver(bootCompletedReceiver);
                }
                if (messageReceiver != null)
                {
                    UnregisterReceiver(messageReceiver);
                }

                // Created only when READ_SMS was granted at initialization, hence the null check.
                if (_smsContentObserver != null)
                {
                    ContentResolver.UnregisterContentObserver(_smsContentObserver);
                }
            }
            catch (Java.Lang.Exception lex)
            {
            }

        }

        #endregion
        #region 状态设置

        /// <summary>
        /// Full-screen extract mode only in landscape when the floating landscape keyboard is
        /// disabled; every other case keeps the application visible above the keyboard.
        /// </summary>
        public override bool OnEvaluateFullscreenMode()
        {
            ConfigManager.Logger?.Log("OnEvaluateFullscreenMode", null);
            //横屏的时候编辑器文本框在键盘上面，高度不固定
            if (IsLandscape && !ConfigManager.Current.LandspaceFloat)
                return true;
            return false;
        }
        #endregion

        /// <summary>
        /// dumpReferenceTables is static, so the target is null and the argument array is empty.
        /// </summary>
        public void DumpGlobalRefTable()
        {
            dumpGREFTableMethod.Invoke(null, args);
        }
        /// <summary>
        /// Copies grefs.txt from the app's private override directory to the public Downloads
        /// folder, overwriting an older copy, and logs the adb pull command; without the file it
        /// logs the property that turns gref logging on.
        /// </summary>
        public void MoveGrefsFile()
        {
            var local = System.IO.Path.Combine("/data/data", PackageName, "files/.__override__", "grefs.txt");
            var download = System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, "grefs.txt");
            if (System.IO.File.Exists(local))
            {
                System.IO.File.Copy(local, download, true);
                Android.Util.Log.Debug("monodroid-gref", $"adb pull {download} grefs.txt");
            }
            else
            {
                Android.Util.Log.Debug("monodroid-gref", "no grefs.txt found, gref logging enabled? (adb shell setprop debug.mono.log gref)");
            }
        }

        /// <summary>
        /// True only when a connectivity manager is available and the Wi-Fi network info reports
        /// connected; read once at initialization for clip and cross-input sync and again before
        /// each clipboard broadcast.
        /// </summary>
        public bool IsConnectWifi
        {
            get
            {
                var connectivity = GetSystemService(ConnectivityService) as ConnectivityManager;
                if (connectivity != null)
                {
                    var info = connectivity.GetNetworkInfo(ConnectivityType.Wifi);
                    return info?.IsConnected == true;
                }
                return false;
            }
        }
        /// <summary>
        /// Runs when the IME interface is created. Each stage sits in its own try so a Java
        /// exception in one still lets the later ones run; the catch blocks take only
        /// Java.Lang.Exception, so other exceptions leave the method. The skin name read from the
        /// global ini is what LoadKeyboards receives later.
        /// </summary>
        public override void OnInitializeInterface()
        {
            var skins = string.Empty;
            ConfigManager.Logger = new AndroidLogger();
            ConfigManager.Logger?.Log("OnInitializeInterface", null);
            // Publishes this instance through GlobalContext. The script engine built next has CLR
            // access, and the host functions set on it become script globals used by lead-number
            // arithmetic and ExecuteCode.
            GlobalContext.InputService = this;

            //调用本机的api方法
            _jsEngine = new Jint.Engine(cfg => cfg.AllowClr())
                .SetValue("getTime", new Func<string, int, string, string>((time, days, format) =>
                {
                    // getTime(time, days, format) parses time with the current culture, shifts it
                    // by days (negative values go back) and formats it; an unparsable time throws
                    // into the calling script.
                    var dt = DateTime.Parse(time);
                    dt = dt.AddDays(days);
                    return dt.ToString(format);
                }))
                .SetValue("getClipText", new Func<string>(() => _manager?.Text))
                .SetValue("getHistoryInput", new Func<int, string>((index) =>
                {
                    // getHistoryInput(0) is the most recent push, the same entry RepeatPush and
                    // DeleteLastPush use.
                    return HistoryInput.Get(index).Chinese;
                }))
                .SetValue("setClipText", new Func<string, bool>((text) =>
                {
                    // Returns true whether or not a clipboard manager exists.
                    if (_manager != null)
                    {
                        _manager.Text = text;
                    }
                    return true;
                }))
                .SetValue("log", new Action<object>((o) =>
                {
                    // Script log output goes to the console, not to ConfigManager.Logger.
                    Console.WriteLine(o.ToString());
                }));

            //同时监听 ContentProvider 和广播
            try
            {
                // Handles only MSG_RECEIVE_SMS: the message object's text becomes _currentCode, is
                // offered at once as a quick paste if the keyboard is showing, and is erased by a
                // thread-pool task that sleeps 60000 ms. Nothing happens when no clipboard manager
                // exists.
                _msgHandler = new Handler((message) =>
                {
                    if (message.What == MSG_RECEIVE_SMS)
                    {
                        if (_manager != null)
                        {
                            string msg = message.Obj.ToString();
                            _currentCode = msg;
                            if (IsInputViewShown)
                            {
                                ShowQuickPaste(msg);
                            }
                            //【3】复制后，1分钟后清空
                            Task.Run(() =>
                            {
                                System.Threading.Thread.Sleep(60000);
                                _currentCode = string.Empty;
                            });
                        }
                    }
                });
                // The permission is checked once here, so granting it later has no effect until
                // the interface is initialized again. Because of the true flag, the observer also
                // watches every URI below the SMS URI.
                if (CheckSelfPermission(Android.Manifest.Permission.ReadSms) == Permission.Granted)
                {
                    _smsContentObserver = new SmsContentObserver(this, _msgHandler);
                    var uri = Android.Net.Uri.Parse(SmsContentObserver.SMS_URI_BOX);
                    ContentResolver.RegisterContentObserver(uri, true, _smsContentObserver);
                }
            }
            catch (Java.Lang.Exception lex)
            {
            }

            //初始化ini配置
            try
            {
                // Reading Current forces the config to load the data path and active scheme before
                // the ini paths below are built.
                _ = ConfigManager.Current; //读取数据存储路径及当前方案
                // The global config file supplies the skin; if it names nothing or a file that
                // does not exist, the first *.xpa in the skins folder is used, and an empty folder
                // makes the [0] index throw.
                IniTools.Init(ConfigManager.CONFIG_FILE_PATH);
                skins = IniTools.ReadValue("skin", "android");
                var filePath = System.IO.Path.Combine(ConfigManager.BASE_PATH, "skins", skins);
                if (string.IsNullOrEmpty(skins) || !File.Exists(filePath))
                {
                    skins = System.IO.Path.GetFileName(Directory.GetFiles(System.IO.Path.Combine(ConfigManager.BASE_PATH, "skins"), "*.xpa")[0]);
                }
                // IniTools is initialized again on the active scheme's ime.box.android.ini, and
                // every section read below comes after this call.
                IniTools.Init(System.IO.Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, "ime.box.android.ini"));

                // Each section follows one pattern: read its key list, then copy each key's value
                // into the matching dictionary; a null key list leaves the dictionary as it was,
                // and a repeated key overwrites the earlier value.
                var embedKeys = IniTools.ReadKeys("embed", true);
                if (embedKeys != null)
                {
                    foreach (var key in embedKeys)
                    {
                        _embedTypes[key] = IniTools.ReadValue<int>("embed", key);
                    }
                }
                var keyboardKeys = IniTools.ReadKeys("keyboardtype", true);
                if (keyboardKeys != null)
                {
                    foreach (var key in keyboardKeys)
                    {
                        _keyboardTypes[key] = IniTools.ReadValue<int>("keyboardtype", key);
                    }
                }
                var quickTextKeys = IniTools.ReadKeys("quicktext", true);
                if (quickTextKeys != null)
                {
                    foreach (var key in quickTextKeys)
                    {
                        _quickTexts[key] = IniTools.ReadValue("quicktext", key);
                    }
                }
                var directHandlerKeys = IniTools.ReadKeys("directhandler", true);
                if (directHandlerKeys != null)
                {
                    foreach (var key in directHandlerKeys)
                    {
                        _directKeyHandler[key] = IniTools.ReadValue<int>("directhandler", key);
                    }
                }

                var assistTypeKeys = IniTools.ReadKeys("usedassisttype", true);
                if (assistTypeKeys != null)
                {
                    foreach (var key in assistTypeKeys)
                    {
                        _usedassisttype[key] = IniTools.ReadValue("usedassisttype", key);
                    }
                }

                var assistTypeKeys1 = IniTools.ReadKeys("usedassisttype1", true);
                if (assistTypeKeys1 != null)
                {
                    foreach (var key in assistTypeKeys1)
                    {
                        _usedassisttype1[key] = IniTools.ReadValue("usedassisttype1", key);
                    }
                }

                var assistTypeKeys2 = IniTools.ReadKeys("usedassisttype2", true);
                if (assistTypeKeys2 != null)
                {
                    foreach (var key in assistTypeKeys2)
                    {
                        _usedassisttype2[key] = IniTools.ReadValue("usedassisttype2", key);
                    }
                }

                var assistTypeKeys3 = IniTools.ReadKeys("usedassisttype3", true);
                if (assistTypeKeys3 != null)
                {
                    foreach (var key in assistTypeKeys3)
                    {
                        _usedassisttype3[key] = IniTools.ReadValue("usedassisttype3", key);
                    }
                }
            }
            catch (Java.Lang.Exception lex)
            {
            }

            try
            {
                // The manager is stored in the static field and the change handler attached here
                // is removed in OnDestroy.
                _manager = GetSystemService(ClipboardService) as ClipboardManager;
                if (_manager != null)
                    _manager.PrimaryClipChanged += ManagerOnPrimaryClipChanged;
            }
            catch (Java.Lang.Exception lex)
            {
            }

            try
            {
                // Stores the hardware keyboard flag, then loads configuration, clip history and
                // converter tables and resets the engine's text and mode to normal; a failure in
                // any step is logged with its stack trace.
                ConfigManager.Current.IsHardwareKeyboard = IsHardwareKeyboard;
                ConfigManager.Current.LoadConfig("", true, "");
                ClipTools.LoadClipItems();
                ImeEngine.Current.CurrentText = string.Empty;
                ImeEngine.Current.CurrentIemMode = ImeMode.Normal;
                Converters.ExtendDictConverter.Init();
                Converters.ExtendCandiConverter.Init();
                Converters.HansConverter.Init();
                UrlUtils.Init();
                EmptyCutter.Init();
                //字典引擎初始化
                DictEngHandler.Init();
            }
            catch (Java.Lang.Exception lex)
            {
                ConfigManager.Logger?.Log("加载输入法配置失败!" + lex.Message + "\r\n" + lex.StackTrace, null);
            }

            //剪贴板同步
            if (ConfigManager.Current.ClipSync && IsConnectWifi)
            {
                // Clip sync starts only if Wi-Fi is connected at this moment. Incoming text is
                // written to the clipboard only when it differs from the current text, so once
                // both sides hold the same text the change handler stops sending it back and
                // forth.
                SyncClipTools.Init((msg) =>
                {
                    if (string.IsNullOrEmpty(msg)) return;
                    if (_manager != null)
                    {
                        if (_manager.Text != msg)
                        {
                            _manager.Text = msg;
                        }
                    }
                });
            }

            //输入同步
            if (ConfigManager.Current.CrossInput && IsConnectWifi)
            {
                // Cross input starts only when enabled and Wi-Fi is connected now.
                CrossInputTools.Init(this);
            }

            try
            {
                // Loads keyboard layouts for the skin chosen above; a failure is logged.
                KeyboardLoader.LoadKeyboards(this, skins);
            }
            catch (Java.Lang.Exception lex)
            {
                ConfigManager.Logger?.Log("加载键盘配置失败!" + lex.Message + "\r\n" + lex.StackTrace, null);
            }

            try
            {
                // The base path is read again just before the server starts, because
                // StartFtpServer serves ConfigManager.BASE_PATH.
                ConfigManager.ReadBasePath(false); //读取数据存储路径
                StartFtpServer();
            }
            catch (Java.Lang.Exception lex)
            {
                ConfigManager.Logger?.Log("ftp server启动失败:" + lex.Message, null);
            }

            try
            {
                // History merge and the optional config sync run on the thread pool; the sync
                // callback ignores each item it receives.
                Task.Run(DualHistoryTools.MergeHistory);
                //自动同步配置文件
                if (ConfigManager.Current.AutoSyncConfig)
                {
                    Task.Run(() =>
                    {
                        ConfigManager.Current.SyncConfig(item => { }, true);
                    });
                }
            }
            catch (Java.Lang.Exception lex)
            {

            }

            try
            {
                //快捷键容器初始化
                if (_floatWebView == null)
                {
                    // Created once per service and kept across sessions, with the decor view as
                    // parent.
                    _floatWebView = new FloatWebView(this);
                    _floatWebView.ParentView = _decorView;
                }
            }
            catch (Java.Lang.Exception lex)
            {

            }

            // The base implementation runs after all the state above is set up.
            base.OnInitializeInterface();
        }

        public bool FtpServerRunning => _started;

        /// <summary>
        /// Port -1 disables the server. Otherwise the running server is cancelled and this thread
        /// blocks until its continuation has run, then a new server starts on the configured port.
        /// Needs an earlier StartFtpServer call.
        /// </summary>
        public void ReStartFtpServer(Action<string> callback = null)
        {
            if (ConfigManager.Current.FtpPort == -1)
            {
                return;
            }
            _ftpTokenSource.Cancel();
            Task.WaitAll(_ftpTask);
            StartFtpServer(callback);            
        }

        /// <summary>
        /// Serves ConfigManager.BASE_PATH to anonymous clients on the loopback address only, at
        /// ConfigManager.Current.FtpPort; port -1 skips it. _started becomes true at once and false
        /// in the continuation, which sends an error or clean-stop message to the log and to the
        /// optional callback.
        /// </summary>
        public void StartFtpServer(Action<string> callback = null)
        {
            try
            {
                if (ConfigManager.Current.FtpPort == -1)
                {
                    return;
                }
                _started = true;
                _ftpTokenSource = new CancellationTokenSource();
                var connectionFactory = new LocalDataConnectionFactory();
                var fileProviderFactory = new SimpleFileProviderFactory(ConfigManager.BASE_PATH);
                var authenticator = new AnonymousAuthenticator();
                var loopback = IPAddress.Loopback;
                var ep = new IPEndPoint(loopback, ConfigManager.Current.FtpPort);
                var server = new FtpServer(ep, fileProviderFactory, connectionFactory, authenticator);

                // _ftpTask is the continuation, not RunAsync itself, so waiting on it also waits
                // for _started to be reset and for the callback to run.
                _ftpTask = server.RunAsync(_ftpTokenSource.Token).ContinueWith(result =>
                {
                    _started = false;
                    if (result.Exception != null)
                    {
                        var errorMsg = $"Server at {ep} has stopped because of: \n{result.Exception.Message}\n";
                        ConfigManager.Logger?.Log(errorMsg, null);
                        callback?.Invoke(errorMsg);
                    }
                    else
                    {
                        var successMsg = $"Server at {ep} has stopped successfully.";
                        ConfigManager.Logger?.Log(successMsg, null);
                        callback?.Invoke(successMsg);
                    }
                });
            }
            catch (Java.Lang.Exception lex)
            {

            }
        }

        /// <summary>
        /// Debounces clipboard changes, skips non-text and marker clips, broadcasts text to synced
        /// devices and adds it to clip history. The timestamp is updated even for dropped events,
        /// so a burst keeps being dropped until a 200 ms gap: events at 0, 150 and 300 ms keep only
        /// the first.
        /// </summary>
        private void ManagerOnPrimaryClipChanged(object sender, EventArgs e)
        {
            try
            {
                var currentTimeStamp = DateTime.Now;
                if ((currentTimeStamp - _lastClipTimestamp).TotalMilliseconds <= 200)
                {
                    _lastClipTimestamp = currentTimeStamp;
                    return;
                }
                _lastClipTimestamp = currentTimeStamp;
                var types = _manager?.PrimaryClipDescription?.FilterMimeTypes("text/*");
                if (types?.Length == 0)
                {
                    return;
                }
                // Only the first clip item's text is considered.
                var clip = _manager?.PrimaryClip?.GetItemAt(0)?.Text;
                if (!string.IsNullOrEmpty(clip))
                {
                    // Clips containing this exact marker text are neither broadcast nor stored.
                    if (clip.Contains("LExifMM*8"))
                    {
                        return;
                    }
                    // Broadcasts before storing, and only when clip sync is on and Wi-Fi is
                    // connected at this moment.
                    if (ConfigManager.Current.ClipSync && IsConnectWifi)
                    {
                        //发送消息
                        SyncClipTools.BroadcastMsg(clip);
                    }
                    ClipTools.AddItem(clip);
                }
            }
            catch (Java.Lang.Exception lex)
            {

            }
        }
        /// <summary>
        /// Prepares each editor session. Hardware typing without the soft keyboard only adjusts the
        /// float host and returns. Otherwise the docked or landscape-floating view is rebuilt as
        /// needed, cursor monitoring is set, the keyboard index is chosen from the editor's input
        /// type, ini overrides, orientation and fold state with later rules winning, embed and
        /// assist settings are applied, and a quick paste or quick text may be offered before the
        /// view is resized.
        /// </summary>
        public override void OnStartInputView(EditorInfo info, bool restarting)
        {
            ConfigManager.Logger?.Log("OnStartInputView【1】...", null);

            // With hardware float off, the float host replaces the soft view; with it on, a
            // leftover soft view is detached either from its parent or, when it was the landscape
            // panel, from the window manager, which also resets _added.
            if (IsHardwareKeyboard && !ShowSoftKeyboard)
            {
                if (!ConfigManager.Current.HardwareFloat)
                {
                    SetHardwareFloatView();
                    _inputView?.Dispose();
                    _inputView = null;
                    _candiView?.Dispose();
                    _candiView = null;
                }
                else
                {
                    if (_inputView != null)
                    {
                        if (_inputView.Parent is ViewGroup pgroup)
                        {
                            pgroup.RemoveView(_inputView);
                            _inputView?.Dispose();
                            _inputView = null;
                            _candiView?.Dispose();
                            _candiView = null;
                        }
                        else if (_added)
                        {
                            try
                            {
                                Window?.Window?.WindowManager?.RemoveViewImmediate(_inputView);
                            }
                            catch (Java.Lang.Exception ex)
                            {
                            }
                            _inputView?.Dispose();
                            _inputView = null;
                            _candiView?.Dispose();
                            _candiView = null;
                            _added = false;
                        }
                    }
                }
                // Returns before keyboard selection, so none of the per-editor settings below
                // apply in this mode.
                base.OnStartInputView(info, restarting);
                return;
            }

            //初始化语音输入视图
            if (ConfigManager.Current.KdxfIatMode == 2)
            {
                // Mode 2 starts the audio service for the session; OnFinishInputView calls its
                // Destory counterpart under the same condition.
                KdxfAudioService.Init();
            }

            // A landscape panel is present: if the device is now portrait or landscape floating
            // was turned off, the panel is removed and a docked view created in its place;
            // otherwise the panel is kept.
            if (_added)
            {
                if (!IsLandscape || !ConfigManager.Current.LandspaceFloat)
                {
                    try
                    {
                        Window?.Window?.WindowManager?.RemoveViewImmediate(_inputView);
                    }
                    catch (Java.Lang.Exception ex)
                    {
                    }
                    _inputView?.Dispose();
                    _inputView = null;
                    _candiView?.Dispose();
                    _candiView = null;
                    _added = false;
                    var inputView = CreateInputView();
                    SetInputView(inputView);
                }
            }
            else if (IsLandscape && !_added && ConfigManager.Current.LandspaceFloat)
            {
                // Landscape floating wanted but no panel yet: a docked view still inside a parent
                // is detached and disposed, then the panel is added through CreateLandFloatView.
                if (_inputView != null)
                {
                    if (_inputView.Parent is ViewGroup pgroup)
                    {
                        pgroup.RemoveView(_inputView);
                        _inputView?.Dispose();
                        _inputView = null;
                        _candiView?.Dispose();
                        _candiView = null;
                    }
                }
                CreateLandFloatView();
            }
            else if (_inputView == null)
            {
                // Portrait or docked landscape with no view yet.
                var inputView = CreateInputView();
                SetInputView(inputView);
            }

            // Cursor updates are monitored only when floating candidates follow the cursor: soft
            // keyboard with FloatCondi, or hardware keyboard with HardwareFloat, and
            // FloatCandiFollow in both cases.
            if ((ConfigManager.Current.FloatCondi && !IsHardwareKeyboard || (IsHardwareKeyboard && ConfigManager.Current.HardwareFloat)) && ConfigManager.Current.FloatCandiFollow)
            {
                MonitorCursorAnchor(true);
            }
            else
            {
                MonitorCursorAnchor(false);
            }

            // Switches back from any sublayout without reloading the keyboard; ToggleKeyBoard runs
            // further down with the chosen index.
            ShowView(ShowViewType.MainKeyboard, false);

            // Splits the editor's input type into class and variation; a text password field has
            // class 1 and variation 0x80, which selects KeyboardTypes[2] below.
            var pureType = info.InputType & InputTypes.MaskClass;
            var variation = info.InputType & InputTypes.MaskVariation;
            // Priority when automatic switching is on: ForceAscii gives KeyboardTypes[0], the
            // number, date/time or phone class [3], password [2], email [5], otherwise [1] in
            // English mode or index 0. A null KeyboardTypes ends the method here and skips
            // everything after.
            if (ConfigManager.Current.AutoChangeKeyboardType)
            {
                if (KeyboardLoader.KeyboardTypes == null)
                {
                    return;
                }
                var options = info.ImeOptions;
                if ((options & ImeFlags.ForceAscii) == ImeFlags.ForceAscii)
                {
                    _keyboardIndex = KeyboardLoader.KeyboardTypes[0];
                }
                else if (pureType == InputTypes.ClassNumber || pureType == InputTypes.ClassDatetime || pureType == InputTypes.ClassPhone)
                {
                    _keyboardIndex = KeyboardLoader.KeyboardTypes[3];
                }
                else if (variation == InputTypes.TextVariationPassword)
                {
                    _keyboardIndex = KeyboardLoader.KeyboardTypes[2];
                }
                else if (variation == InputTypes.TextVariationEmailAddress || variation == InputTypes.TextVariationWebEmailAddress)
                {
                    _keyboardIndex = KeyboardLoader.KeyboardTypes[5];
                }
                else
                {
                    _keyboardIndex = (_candiView != null && _candiView.IsEngMode) ? KeyboardLoader.KeyboardTypes[1] : 0;
                }
            }
            else
            {
                _keyboardIndex = (_candiView != null && _candiView.IsEngMode) ? KeyboardLoader.KeyboardTypes[1] : 0;
            }
            // The per-package override is applied first and the "package#fieldId" override second,
            // so a field-level entry beats a package entry. The field key is the lowercased
            // _packageDebugInfo, while the package lookup uses the name as given.
            _packageDebugInfo = (info.PackageName + "#" + info.FieldId).ToLower();
            if (!string.IsNullOrEmpty(info.PackageName) && _keyboardTypes.TryGetValue(info.PackageName, out int keyBoard) && keyBoard >= 0)
            {
                _keyboardIndex = KeyboardLoader.KeyboardTypes[keyBoard];
            }
            if (_keyboardTypes.TryGetValue(_packageDebugInfo, out keyBoard) && keyBoard >= 0)
            {
                _keyboardIndex = KeyboardLoader.KeyboardTypes[keyBoard];
            }


            // Starts from the configured embed mode, then applies the package and
            // "package#fieldId" entries of _embedTypes in that order.
            _embedType = ConfigManager.Current.EmbedMode;
            if (!string.IsNullOrEmpty(info.PackageName) && _embedTypes.TryGetValue(info.PackageName, out int embed) && _embedType >= 0)
            {
                _embedType = embed;
            }
            if (!string.IsNullOrEmpty(info.PackageName) && _embedTypes.TryGetValue(_packageDebugInfo, out embed) && _embedType >= 0)
            {
                _embedType = embed;
            }

            // Each assist list is replaced only for packages with a non-empty entry; otherwise the
            // values from the previous editor stay. Every '+'-separated part must parse as a byte
            // from 0 to 255 or byte.Parse throws.
            if (!string.IsNullOrEmpty(info.PackageName) && _usedassisttype.TryGetValue(info.PackageName, out var autotype) && !string.IsNullOrEmpty(autotype))
            {
                ConfigManager.Current.UsedAssistTypes = (from i in autotype.Split('+') select byte.Parse(i)).ToArray();
            }
            if (!string.IsNullOrEmpty(info.PackageName) && _usedassisttype1.TryGetValue(info.PackageName, out autotype) && !string.IsNullOrEmpty(autotype))
            {
                ConfigManager.Current.UsedAssistTypes1 = (from i in autotype.Split('+') select byte.Parse(i)).ToArray();
            }
            if (!string.IsNullOrEmpty(info.PackageName) && _usedassisttype2.TryGetValue(info.PackageName, out autotype) && !string.IsNullOrEmpty(autotype))
            {
                ConfigManager.Current.UsedAssistTypes2 = (from i in autotype.Split('+') select byte.Parse(i)).ToArray();
            }
            if (!string.IsNullOrEmpty(info.PackageName) && _usedassisttype3.TryGetValue(info.PackageName, out autotype) && !string.IsNullOrEmpty(autotype))
            {
                ConfigManager.Current.UsedAssistTypes3 = (from i in autotype.Split('+') select byte.Parse(i)).ToArray();
            }
            // Only packages with an entry change _directHandler.
            if (!string.IsNullOrEmpty(info.PackageName) && _directKeyHandler.TryGetValue(info.PackageName, out var type))
            {
                _directHandler = type;
            }

            //横屏下默认使用数字键盘
            if (IsLandscape && _candiView != null)
            {
                // Landscape overrides the choice above when docked or when the floating panel
                // follows the cursor: Chinese mode uses KeyboardTypes[6] if at least seven types
                // exist, English mode [7] if at least eight exist.
                if (KeyboardLoader.KeyboardTypes.Count >= 7 && !_candiView.IsEngMode)
                {
                    if (!ConfigManager.Current.LandspaceFloat || ConfigManager.Current.LandspaceFloatFollow)
                    {
                        _keyboardIndex = KeyboardLoader.KeyboardTypes[6];
                    }
                }
                else if (KeyboardLoader.KeyboardTypes.Count >= 8 && _candiView.IsEngMode)
                {
                    if (!ConfigManager.Current.LandspaceFloat || ConfigManager.Current.LandspaceFloatFollow)
                    {
                        _keyboardIndex = KeyboardLoader.KeyboardTypes[7];
                    }
                }
            }

            //异形屏幕仅考虑左右折叠的情况
            //【1】非横屏、中英默认键盘
            if (_candiView != null && !IsLandscape && isDualMode)
            {
                // On a foldable reported flat, in portrait, Chinese mode uses KeyboardTypes[8]
                // when nine types exist and English mode [9] when ten exist.
                if (KeyboardLoader.KeyboardTypes.Count >= 9 && !_candiView.IsEngMode)
                {
                    _keyboardIndex = KeyboardLoader.KeyboardTypes[8];
                }
                else if (KeyboardLoader.KeyboardTypes.Count >= 10 && _candiView.IsEngMode)
                {
                    _keyboardIndex = KeyboardLoader.KeyboardTypes[9];
                }
            }

            // Applied after every rule, so orientation and fold rules beat ini and input-type
            // choices.
            _candiView?.ToggleKeyBoard(_keyboardIndex, false);

            // Each session starts with an empty buffer.
            _buffer = string.Empty;
            var push = false;
            // Quick paste order: text stored by the message handler first; otherwise the newest
            // clip if it is younger than QuickPasteCheck seconds (with 30, a clip copied 10
            // seconds ago is offered); otherwise candidates left from the last session are
            // cleared.
            try
            {

                //【2】剪贴板匹配上屏
                if (ConfigManager.Current.QuickPaste && !string.IsNullOrEmpty(_currentCode))
                {
                    push = true;
                    ShowQuickPaste(_currentCode);
                }
                else
                {
                    if (ConfigManager.Current.QuickPaste && ClipTools.ClipItems != null && ClipTools.ClipItems.Count > 0 && ClipTools.ClipItems[0] != null
                        && (DateTime.Now - ClipTools.ClipItems[0].ClipTime).TotalSeconds < ConfigManager.Current.QuickPasteCheck)
                    {
                        var clipItem = ClipTools.ClipItems[0].Content;
                        if (!string.IsNullOrEmpty(clipItem))
                        {
                            push = true;
                            ShowQuickPaste(clipItem);
                        }
                    }
                    else if (ImeEngine.Current.CandiList != null)
                    {
                        _buffer = string.Empty;
                        ResetImeEngineState();
                        if (_candiView != null)
                        {
                            _candiView?.CleanCandiRegion();
                        }
                        else
                        {
                            CleanFloatCandi();
                        }
                    }
                }
            }
            catch (Java.Lang.Exception lex)
            {
                ConfigManager.Logger?.Log("quickpaste异常:" + lex.Message, null);
            }

            //2023-11-27 快捷键
            if (!push && _quickTexts.TryGetValue(_packageDebugInfo, out var text) && !string.IsNullOrEmpty(text) && text != "-1")
            {
                // A quick text for this "package#fieldId" is shown only when nothing was offered
                // above; "-1" disables the entry.
                ShowQuickPaste(text);
            }

            // Expired clip entries are removed each time an input view starts.
            try
            {
                //如果过期了则删除
                ClipTools.RemoveExpiredItems();
            }
            catch (Java.Lang.Exception lex)
            {

            }

            // Night mode of the keyboard view is checked again every session.
            _candiView?.CheckIsNightMode();
            // Re-applies the chosen keyboard's size to the input view.
            ResetMainViewSize();            
            ConfigManager.Logger?.Log($"OnStartInputView:当前类型:-{info.PackageName}-{info.FieldId}-{info.InputType}-{pureType}-{variation}, 使用键盘:{_keyboardIndex}", null);
        }

        #region Sublayout item touch event

        /// <summary>
        /// Used only while FixScroll is on. A lift within 30 px vertically of the press counts as a
        /// tap: the child under the finger gets HandleClick through dynamic binding and the event
        /// is consumed. Everything else is left unhandled so the list can scroll; a child without
        /// HandleClick makes the dynamic call throw.
        /// </summary>
        private void DetailViewOnTouch(object sender, View.TouchEventArgs args)
        {
            if (detailView == null) return;
            if (args?.Event?.Action == MotionEventActions.Down)
            {
                _touchY = args.Event.GetY();
            }
            else if (args?.Event?.Action == MotionEventActions.Up)
            {
                if (Math.Abs(args.Event.GetY() - _touchY) < 30)
                {
                    dynamic dynamicChild = detailView.FindChildViewUnder(args.Event.GetX(), args.Event.GetY());
                    if (dynamicChild != null)
                    {
                        dynamicChild.HandleClick();
                        args.Handled = true;
                        return;
                    }
                }
            }
            if (args != null)
            {
                args.Handled = false;
            }
        }
        #endregion
        /// <summary>
        /// Sets the input view's width and height to the selected keyboard's size, truncated to
        /// int; the index lookup runs even without a view, so _keyboardIndex must be valid.
        /// </summary>
        private void ResetMainViewSize()
        {
            var keyboard = KeyboardLoader.Keyboards[_keyboardIndex];
            if (_inputView != null)
            {
                var layoutParams = _inputView.LayoutParameters;
                layoutParams.Height = (int)keyboard.Height;
                layoutParams.Width = (int)keyboard.Width;
                _inputView.LayoutParameters = layoutParams;
            }
        }



        /// <summary>
        /// Replaces the candidate list with one item holding content and an empty code. With a
        /// non-zero pos, AssocInsertPosition blank association items come first, so 2 gives [" ", "
        /// ", content]. FullCandiList is set to the same list object, then the keyboard bar or the
        /// float view shows it.
        /// </summary>
        private void ShowQuickPaste(string content, int pos = 0)
        {
            var pasteItem = new MaBiaoItem
            {
                Code = string.Empty,
                Chinese = content,
            };
            var engine = ImeEngine.Current;
            engine.CandiList ??= new List<BaseItem>();
            ImeEngine.Current.CandiList.Clear();
            if (pos == 0)
            {
                ImeEngine.Current.CandiList.Add(pasteItem);
            }
            else
            {
                for (var i = 0; i < ConfigManager.Current.AssocInsertPosition; i++)
                {
                    ImeEngine.Current.CandiList.Add(new AssocMbItem { Chinese = " " });
                }
                ImeEngine.Current.CandiList.Add(pasteItem);
            }
            ImeEngine.Current.FullCandiList = ImeEngine.Current.CandiList;
            if (_candiView != null)
            {
                _candiView?.ShowCandiList(false);
                return;
            }
            ShowFloatCandi();
        }

        /// <summary>
        /// Decided by the configuration's keyboard type, not by whether keys are being pressed.
        /// </summary>
        public bool IsHardwareKeyboard => Resources.Configuration.Keyboard == KeyboardType.Qwerty;

        public bool ShowSoftKeyboard => ConfigManager.Current.ShowSoftKeyboard;

        /// <summary>
        /// Returns true, so the input view is requested even with a hardware keyboard, where the
        /// base implementation can return false.
        /// </summary>
        public override bool OnEvaluateInputViewShown()
        {
            return true;
        }
        public bool IsLandscape => Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;
    
        /// <summary>
        /// Asks the system to hide the window and runs OnFinishInputView(true) directly, so session
        /// cleanup, including removal of a landscape panel, happens at once.
        /// </summary>
        public void HideInputWin()
        {
            ConfigManager.Logger?.Log("HideInputWin...", null);
            RequestHideSelf(HideSoftInputFlags.None);
            OnFinishInputView(true);
        }
        /// <summary>
        /// Reloads keyboard definitions through the keyboard view or, without one, through
        /// KeyboardLoader with a forced reload; hides a landscape panel; and maps the new
        /// night-mode state onto the MAUI app theme and AppCompat's default night mode.
        /// </summary>
        public override void OnConfigurationChanged(Configuration? newConfig)
        {
            ConfigManager.Logger?.Log("OnConfigurationChanged...", null);
            try
            {
                if (_candiView != null)
                {
                    _candiView.ReloadKeyBoard();
                }
                else
                {
                    KeyboardLoader.LoadKeyboards(this, ConfigManager.ActiveSkinName, true);
                }
                //切换横屏、竖屏、全屏、半屏要重新创建键盘，方便重新加载不同尺寸的信息，关闭后再打开，键盘会重新加载
                if (_added)
                {
                    // The panel is hidden so the next show creates it again with sizes for the new
                    // configuration.
                    HideInputWin();
                }
                // A null configuration counts as day mode.
                var isNightMode = newConfig?.IsNightModeActive == true;
                Application.Current.UserAppTheme = isNightMode ? AppTheme.Dark : AppTheme.Light;
                AppCompatDelegate.DefaultNightMode = Application.Current.UserAppTheme switch
                {
                    AppTheme.Light => AppCompatDelegate.ModeNightNo,
                    AppTheme.Dark => AppCompatDelegate.ModeNightYes,
                    _ => AppCompatDelegate.ModeNightFollowSystem
                };
            }
            catch (Java.Lang.Exception lex)
            {
            }
        }
        /// <summary>
        /// Only logs and does not call the base implementation.
        /// </summary>
        public override void OnConfigureWindow(ApplicationWindow? win, bool isFullscreen, bool isCandidatesOnly)
        {
            ConfigManager.Logger?.Log("OnConfigureWindow", null);
        }

        /// <summary>
        /// Hardware keyboards get no panel. Otherwise the keyboard view is added directly to the
        /// window manager as an application panel tied to the decor view's window token, placed at
        /// the saved landscape X and Y with the saved alpha and width and wrap-content height. The
        /// IME window's own attribute object is changed and reused.
        /// </summary>
        private void CreateLandFloatView()
        {
            if (IsHardwareKeyboard)
            {
                return;
            }
            // Inflation reuses an existing view and shows the main keyboard.
            InflatInputView();
            var lp = Window?.Window?.Attributes;
            lp.X = ConfigManager.Current.LandscapeX;
            lp.Y = ConfigManager.Current.LandscapeY;
            lp.Alpha = ConfigManager.Current.LandscapeAlpha;
            lp.Width = (int)ConfigManager.Current.LandscapeRawWidth;
            lp.Height = WindowManagerLayoutParams.WrapContent;
            lp.Type = WindowManagerTypes.ApplicationPanel;
            lp.Token = Window?.Window?.DecorView?.ApplicationWindowToken;
            // The flag is raised before AddView, so a throw from AddView still leaves it set.
            _added = true;
            Window?.Window?.WindowManager?.AddView(_inputView, lp);
        }
        /// <summary>
        /// Ends a session: stops audio when used, reloads on an automatic night-mode change,
        /// detaches sublayout and scroll handlers, stops cursor monitoring, clears composing text
        /// and candidates and releases particle resources. A landscape panel is torn down only when
        /// the whole input is finishing.
        /// </summary>
        public override void OnFinishInputView(bool finishingInput)
        {
            //【3】结束整体输入
            ConfigManager.Logger?.Log("OnFinishInputView..." + finishingInput.ToString(), null);

            //关闭语音输入
            if (ConfigManager.Current.KdxfIatMode == 2)
            {
                KdxfAudioService.Destory();
            }

            //2024-01-18 只有在自动夜间模式切换的情况下再刷新视图, 手动模式不在这里处理，会有闪屏效果
            if (_candiView?.IsNightMode != _candiView?.ReadIsNightMode())
            {
                if (ConfigManager.Current.AutoNightMode)
                {
                    _candiView?.ReloadKeyBoard();
                }
            }

            // Pairs with the subscription in SetDeatilAndMenuHeight.
            if (ConfigManager.Current.FixScroll && detailView != null)
            {
                detailView.Touch -= DetailViewOnTouch;
            }
            _candiView?.ResetToDefaultState();
            DisposeSubLayout();
            MonitorCursorAnchor(false);
            decorLocationUpdated = false;
            ClearScreen(false);
            _particleView?.ReleaseResources();

            //清理候选栏
            if (_floatCandiView != null && IsHardwareKeyboard && !ConfigManager.Current.HardwareFloat)
            {
                // Hardware typing without float mode keeps candidates in the float view; they are
                // cleaned here.
                CleanFloatCandi();
            }
            //【2】重置子键盘
            if (finishingInput && _inputView != null && _added && IsLandscape)
            {
                // Removal happens only for the landscape panel at the end of the whole input; a
                // restart of the view keeps it.
                try
                {
                    Window?.Window?.WindowManager?.RemoveViewImmediate(_inputView);
                }
                catch (Java.Lang.Exception ex)
                {
                }

                _inputView?.Dispose();
                _inputView = null;
                _candiView?.Dispose();
                _candiView = null;
                _added = false;
            }
        }

        /// <summary>
        /// 创建视图
        /// </summary>
        /// <returns></returns>
        public override View OnCreateInputView()
        {
            ConfigManager.Logger?.Log("OnCreateInputView...", null);
            return CreateInputView();
        }
        /// <summary>
        /// 重置容器高度
        /// </summary>
        /// <param name="view"></param>
        public override void SetInputView(View view)
        {
            // After the base call, the system input area frame and the supplied view are stretched
            // to match-parent height; the keyboard's own size is applied later by
            // ResetMainViewSize or ResizeKeyboard.
            base.SetInputView(view);
            var frameLayout = _decorView?.FindViewById<FrameLayout>(Android.Resource.Id.InputArea);
            var inputLayoutFrameParams = frameLayout?.LayoutParameters;
            if (inputLayoutFrameParams != null)
            {
                inputLayoutFrameParams.Height = WindowManagerLayoutParams.MatchParent;
            }
            var paramsInputView = view?.LayoutParameters;
            if (paramsInputView != null)
            {
                paramsInputView.Height = WindowManagerLayoutParams.MatchParent;
            }
        }
        /// <summary>
        /// Rebuilds the float candidate view first. Returns the float host for hardware typing
        /// without float mode, null for hardware with float mode or for the landscape panel case,
        /// and otherwise a freshly inflated keyboard view with the IME window reset to
        /// bottom-aligned, full width and wrap-content height. A Java exception is logged and
        /// yields null.
        /// </summary>
        private View CreateInputView()
        {
            if (_floatCandiView != null)
            {
                _floatCandiView?.Dismiss();
                _floatCandiView?.Dispose();
                _floatCandiView = null;
            }
            if (_floatCandiView == null)
            {
                _floatCandiView = new FloatCandiView(this, this);
                _floatCandiView.ParentView = _decorView;
                _floatCandiView.LocationView = _contentView;
            }
            // With hardware typing and no soft keyboard, the float host is returned when float
            // mode is off; with it on, no view is returned.
            if (IsHardwareKeyboard && !ShowSoftKeyboard)
            {
                if (!ConfigManager.Current.HardwareFloat)
                {
                    _floatCandiView.ParentView = null;
                    _floatCandiView.LocationView = null;
                    return _floatCandiView.CreateHostView(this, this);
                }
                return null;
            }
            if (ConfigManager.Current.LandspaceFloat && IsLandscape)
            {
                return null;
            }

            try
            {
                // Any previous keyboard view is disposed so InflatInputView creates a new one.
                if (_inputView != null)
                {
                    _inputView?.Dispose();
                    _inputView = null;
                    _candiView?.Dispose();
                    _candiView = null;
                }
                InflatInputView();
                if (_floatCandiView != null)
                {
                    _floatCandiView.LocationView = _inputView;
                }

                var lp = Window.Window.Attributes;
                // A window type changed for the landscape panel is set back to the input-method
                // type at full opacity when landscape floating is enabled.
                if (lp.Type != WindowManagerTypes.InputMethod && ConfigManager.Current.LandspaceFloat)
                {
                    lp.Type = WindowManagerTypes.InputMethod;
                    lp.Alpha = 1.0f;
                }
                lp.X = 0;
                lp.Y = 0;
                lp.Gravity = GravityFlags.Bottom;
                lp.Height = WindowManagerLayoutParams.WrapContent;
                lp.Width = WindowManagerLayoutParams.MatchParent;
                Window.Window.Attributes = lp;

                return _inputView;
            }
            catch (Java.Lang.Exception lex)
            {
                ConfigManager.Logger?.Log("CreateInputView Failed:" + lex.Message, null);
                return null;
            }
        }

        /// <summary>
        /// 这种候选窗体实际上很少有人使用，返回为null,采用硬编码绘图
        /// </summary>
        /// <returns></returns>
        public override View OnCreateCandidatesView()
        {
            // No separate candidates window; candidates are drawn by the keyboard view or the
            // float view.
            return null;
        }

        #region 硬编码窗体绘制
        /// <summary>
        /// Caches the content view's size and the decor view's screen origin; both views must
        /// exist. Runs lazily once per session from the first cursor update.
        /// </summary>
        private void UpdateDecorLocation()
        {
            contentSize[0] = _contentView.Width;
            contentSize[1] = _contentView.Height;
            _decorView.GetLocationOnScreen(decorLocationInt);
            decorLocation[0] = decorLocationInt[0];
            decorLocation[1] = decorLocationInt[1];
            decorLocationUpdated = true;
        }

        /// <summary>
        /// For the soft keyboard in portrait, the content top inset is set to the top of the IME
        /// window; hardware typing and landscape keep the base value.
        /// </summary>
        public override void OnComputeInsets(InputMethodService.Insets outInsets)
        {
            base.OnComputeInsets(outInsets);
            if (!IsHardwareKeyboard && !IsLandscape)
            {
                if (outInsets.ContentTopInsets != 0)
                    outInsets.ContentTopInsets = 0;
            }
        }

        /// <summary>
        /// Maps the insertion marker's bottom and top points through the editor's matrix into
        /// screen coordinates, in place: x=100, bottom=300, top=260 with a translation of (0, 500)
        /// give [100, 800, 100, 760]. The keyboard view's screen Y, 0 without a keyboard view, is
        /// passed to the float view with the points.
        /// </summary>
        public override void OnUpdateCursorAnchorInfo(CursorAnchorInfo info)
        {
            if (info == null)
            {
                base.OnUpdateCursorAnchorInfo(info);
                return;
            }
            //光标最大高度
            anchorPosition[0] = info.InsertionMarkerHorizontal;
            anchorPosition[1] = info.InsertionMarkerBottom;
            anchorPosition[2] = info.InsertionMarkerHorizontal;
            anchorPosition[3] = info.InsertionMarkerTop;
            var loc = new int[2];
            _candiView?.GetLocationOnScreen(loc);
            info.Matrix?.MapPoints(anchorPosition);
            // Decor location is measured on the first update after each session start.
            if (!decorLocationUpdated)
                UpdateDecorLocation();

            _floatCandiView?.UpdateCursorAnchor(anchorPosition, loc[1]);
            base.OnUpdateCursorAnchorInfo(info);
        }
        #endregion
        #region 输入和发送请求

        /// <summary>
        /// Backspace. Nothing composed but candidates shown: the candidates are cleared and the
        /// text is left alone. Nothing composed and no candidates: a selection is replaced by
        /// nothing, or one character or grapheme before the cursor is removed. Otherwise the last
        /// code character is dropped and the search rerun or the display cleared.
        /// </summary>
        public void DealBack()
        {
            var conn = CurrentInputConnection;
            if (string.IsNullOrEmpty(_buffer))
            {
                //没有了拼音输入发送其他的键
                if (ImeEngine.Current.CandiList != null && ImeEngine.Current.CandiList.Count > 0)
                {
                    ImeEngine.Current.CandiList.Clear();
                    if (_candiView != null)
                    {
                        _candiView?.CleanCandiRegion();
                    }
                    else
                    {
                        CleanFloatCandi();
                    }
                    //没有输入值
                    if (_embedType == 0)
                    {
                        _floatCandiView?.ShowBuffer(_buffer);
                    }
                }
                else
                {
                    // Deleting a selection clears HistoryInput and records no back step.
                    var selectText = conn?.GetSelectedText(GetTextFlags.None);
                    if (!string.IsNullOrEmpty(selectText))
                    {
                        conn.CommitText("", 1);
                        HistoryInput.Clear();
                        return;
                    }
                    // Reads at most two UTF-16 units before the cursor and looks only at the first
                    // text element. A surrogate pair such as an emoji is one element of length 2
                    // and is removed with DeleteSurroundingText(2, 0); for plain "ab" the element
                    // "a" has length 1, so a Del key pair is sent and the editor removes "b".
                    var text = conn?.GetTextBeforeCursor(2, GetTextFlags.None);
                    if (!string.IsNullOrEmpty(text) && text.Length >= 1)
                    {
                        var textElements = StringInfo.GetTextElementEnumerator(text);
                        for (int i = 0; textElements.MoveNext() && i == 0; i++)
                        {
                            var item = textElements.Current.ToString();
                            if (item.Length > 1)
                            {
                                conn.DeleteSurroundingText(item.Length, 0);
                            }
                            else
                            {
                                var when = DateTime.Now.ToFileTimeUtc();
                                var down = new KeyEvent(when, when, KeyEventActions.Down, Keycode.Del, 0);
                                conn.SendKeyEvent(down);
                                down.Dispose();
                                var up = new KeyEvent(when, when, KeyEventActions.Up, Keycode.Del, 0);
                                conn.SendKeyEvent(up);
                                up.Dispose();
                            }
                            if (CrossInputMode && ConfigManager.Current.CrossInput)
                            {
                                CrossInputTools.BroadcastMsg(new CrossInputMessage { Command = CrossInputCommand.KeyEvent, KeyCode = KeyType.Backspace });
                            }
                        }
                        // Records the back step with key code -5, the same entry SendKeyDown makes
                        // for Del.
                        HistoryInput.Add(new HistoryInputModel() { Operation = UserOperation.KEYDOWN, KeyChar = "back", KeyCode = -5 }, false);
                        return;
                    }
                    // With nothing before the cursor, a Del key pair is still sent to the editor.
                    var when2 = DateTime.Now.ToFileTimeUtc();
                    var down2 = new KeyEvent(when2, when2, KeyEventActions.Down, Keycode.Del, 0);
                    conn.SendKeyEvent(down2);
                    down2.Dispose();
                    var up2 = new KeyEvent(when2, when2, KeyEventActions.Up, Keycode.Del, 0);
                    conn.SendKeyEvent(up2);
                    up2.Dispose();

                    if (CrossInputMode && ConfigManager.Current.CrossInput)
                    {
                        CrossInputTools.BroadcastMsg(new CrossInputMessage { Command = CrossInputCommand.KeyEvent, KeyCode = KeyType.Backspace });
                    }
                }
            }
            else
            {
                // In lead-number mode, "'12" shortened to "'1" is recomputed by DealLeadNumber,
                // while "'1" shortened to "'" leaves the mode, clears the candidates and shows
                // only the quote.
                _buffer = _buffer.Remove(_buffer.Length - 1, 1);
                if (_numberAfterLead)
                {
                    if (_buffer.Length > 1)
                    {
                        DealLeadNumber();
                    }
                    else if (_buffer.Length == 1 && _buffer[0] == '\'')
                    {
                        _numberAfterLead = false;
                        ImeEngine.Current.CandiList?.Clear();
                        if (_embedType == 1 || _embedType == 2)
                        {
                            conn.SetComposingText(_buffer, 1);
                        }
                        else if (_embedType == 0)
                        {
                            _floatCandiView?.ShowBuffer(_buffer);
                        }
                        if (_candiView != null)
                        {
                            _candiView?.CleanCandiRegion();
                        }
                        else
                        {
                            CleanFloatCandi();
                        }
                    }
                }
                else
                {
                    // Outside lead-number mode the shortened code is shown according to
                    // _embedType, then searched again, or the engine and candidate display are
                    // reset once the buffer is empty.
                    if (_embedType == 1 || _embedType == 2)
                    {
                        conn.SetComposingText(_buffer, 1);
                    }
                    else if (_embedType == 0)
                    {
                        _floatCandiView?.ShowBuffer(_buffer);
                    }
                    if (!string.IsNullOrEmpty(_buffer))
                    {
                        ProcessSearch();
                    }
                    else
                    {
                        ResetImeEngineState();
                        if (_candiView != null)
                        {
                            _candiView?.CleanCandiRegion();
                        }
                        else
                        {
                            CleanFloatCandi();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// When true and cross input is enabled, committed text and key presses are also broadcast
        /// through CrossInputTools.
        /// </summary>
        public bool CrossInputMode { get; set; }
        /// <summary>
        /// In leader mode a digit right after "'" goes to DealLeadNumber, so "'" plus '5' becomes
        /// "'5" and sets lead-number mode; inside the parentheses &amp;&amp; binds tighter than ||,
        /// so once that mode is on any character qualifies, but leader mode must still be active.
        /// Otherwise the character extends the code and ProcessSearch runs. Cursor monitoring is
        /// re-requested after every key.
        /// </summary>
        public void AppendInputBuffer(char input)
        {
            if (ImeEngine.Current.CurrentIemMode == ImeMode.Leader && (ConfigManager.NumberList.Contains(input) && _buffer.Length == 1 && _buffer == "'" || _numberAfterLead))
            {
                _numberAfterLead = true;
                _buffer += input;
                DealLeadNumber();
            }
            else
            {
                _buffer += input;
                ProcessSearch();
            }

            if ((ConfigManager.Current.FloatCondi && !IsHardwareKeyboard || (IsHardwareKeyboard && ConfigManager.Current.HardwareFloat)) && ConfigManager.Current.FloatCandiFollow)
            {
                MonitorCursorAnchor(true);
            }
            else
            {
                MonitorCursorAnchor(false);
            }
        }
        
        /// <summary>
        /// false asks the editor to stop cursor updates; true asks for continuous monitoring and
        /// returns whether the editor accepted. No input connection gives false.
        /// </summary>
        bool MonitorCursorAnchor(bool enable = true)
        {
            if (!enable)
            {
                CurrentInputConnection?.RequestCursorUpdates(0);
                return false;
            }
            var cursorUpdateMode = CurrentInputConnection?.RequestCursorUpdates((int)CursorUpdate.Monitor);
            return cursorUpdateMode == true;
        }

        /// <summary>
        /// Restarts a search with new text in normal mode, dropping any leader-key state.
        /// </summary>
        public void ReplaceBuffer(string input)
        {
            _buffer = input;
            ImeEngine.Current.CurrentIemMode = ImeMode.Normal;
            ImeEngine.Current.FirstCharIsLeadKey = false;
            ImeEngine.Current.FirstKeyCode = 0;
            ProcessSearch();
        }

        /// <summary>
        /// With candidate extension on, hands the selected candidate's text and index to the
        /// converter; an index outside the list does nothing.
        /// </summary>
        private static void ExtendCandi(int selectIndex = 0)
        {
            if (ConfigManager.Current.ExtendCandi)
            {
                if (selectIndex < ImeEngine.Current.CandiList?.Count)
                {
                    var item = ImeEngine.Current.CandiList?[selectIndex];
                    if (item != null)
                    {
                        Converters.ExtendCandiConverter.ExntendCandi(item.Chinese, selectIndex);
                    }
                }
            }
        }


#pragma warning disable 162
        /// <summary>
        /// 处理查询
        /// </summary>
        private void ProcessSearch()
        {
            // Runs after each change to _buffer. It first builds candidates (URL detection, a
            // forced ding from DingCode, the "$" push syntax, the "__" end of an empty cut, or a
            // normal engine query), adds an auto-word, shows the list, then walks a cascade of
            // auto-push, ding and clear rules in which the first match wins. Ding rules keep the
            // last code character as the new buffer and call this method again.
            var conn = CurrentInputConnection;
            var forceShowAllCandi = false;
            var preItemIndex = -1;
            var isSynonymCode = false;
            // The clear length normally comes from config; a detected URL raises it to 120 so long
            // addresses are not cleared.
            var maxCleanLength = ConfigManager.Current.MaxCleanScreenCount;
            // IsUrl returns the detected URL text or an empty string; a non-empty result replaces
            // the normal engine query.
            var url = UrlUtils.IsUrl(_buffer);
            if (!string.IsNullOrEmpty(url))
            {
                ImeEngine.Current.ResetImeEngineState();
                maxCleanLength = 120;
                ImeEngine.Current.CandiList?.Add(new MaBiaoItem { 
                    Code = string.Empty, 
                    Chinese = url,
                    Index = 1
                });
                ImeEngine.Current.CandiList?.Add(new MaBiaoItem
                {
                    Code = string.Empty,
                    Chinese = url.Replace("www.",""),
                    Index = 1
                });
            }
            else if (!string.IsNullOrEmpty(_buffer))
            {
                var forceDing = false;
                //Fixed in 2024-06-19, Force push screen if not match with prefix change to overwrite screen when space push
                if (ConfigManager.Current.AutoDing && _buffer.Length > 2 && ConfigManager.Current.DingCode != null)
                {
                    // Forced ding: if the second-to-last code character is a ding code and the
                    // last is not, the first previous candidate is pushed and the buffer restarts
                    // from the last character, lowercased. With ';' as a ding code, "ab;x" pushes
                    // the earlier candidate and leaves "x". The buffer needs at least three
                    // characters.
                    if (ConfigManager.Current.DingCode.Contains(_buffer[_buffer.Length - 2].ToString()) && !ConfigManager.Current.DingCode.Contains(_buffer[_buffer.Length - 1].ToString()))
                    {
                        Log.Warn(TAG, "【DingCode】强制顶屏.....");
                        var buf = _buffer.ToLower().Substring(_buffer.Length - 1);
                        PushScreen(ImeEngine.Current.PreCandiList, 0, true, "", false, false);
                        _buffer = buf;
                        forceDing = true;
                    }
                }
                // The "code$N;L;A" syntax: N is the 1-based candidate to push, L "1" treats the
                // first code character as a lead key, A "1" shows all candidates. "abc$2" searches
                // "abc" and later pushes the second candidate if it exists.
                if (!forceDing && _buffer.Contains("$"))
                {
                    var pcode = _buffer.Split('$')[0];
                    var pox = _buffer.Split('$')[1].Split(';');
                    preItemIndex = pox[0].ToInt32() - 1;
                    _buffer = pcode;                    
                    if (pox.Length > 1 && pox[1] == "1")
                    {
                        ImeEngine.Current.ForceLoadConfig = true;
                        ImeEngine.Current.FirstCharIsLeadKey = true;
                        ImeEngine.Current.FirstKeyCode = UtilTools.FindKeyByChar(_buffer[0].ToString());
                    }
                    if (pox.Length > 2)
                    {
                        forceShowAllCandi = pox[2] == "1";
                    }
                    isSynonymCode = preItemIndex >= 0;
                }
                // During an empty cut, a code ending in "__" pushes the first candidate and ends
                // composing.
                if (ImeEngine.Current.EmptyCuted && _buffer.EndsWith("__"))
                {
                    PushScreen(ImeEngine.Current.CandiList, 0, true, "", false, false, true);
                    _buffer = string.Empty;
                    _newKeyMode = false;
                    return;
                }
                else
                {
                    // Each new query starts on page 0.
                    ImeEngine.Current.CurrentPage = 0;
                    ImeEngine.Current.ProcessInput(_buffer, "");
                }
            }
            // Set by a command push that asked for cleaning, so the history from before it is
            // dropped.
            if(_newKeyMode)
            {
                HistoryInput.Clear();
            }
            // With fewer candidates than AutoWordMaxCount, or during an empty cut, an auto-word
            // from history is appended; in the empty-cut case the cut state and candidates are
            // cleared first so the auto-word stands alone.
            if (ImeEngine.Current.CandiList?.Count < ConfigManager.Current.AutoWordMaxCount || ImeEngine.Current.EmptyCuted)
            {
                _autoWordItem = HistoryInput.GetAutoWordList(_buffer);
                if (_autoWordItem != null)
                {
                    if (ImeEngine.Current.EmptyCuted)
                    {
                        ImeEngine.Current.EmptyCuted = false;
                        ImeEngine.Current.EmptyMode = false;
                        ImeEngine.Current.CandiList?.Clear();
                    }
                    ImeEngine.Current.CandiList?.Add(_autoWordItem);
                }
            }
            //【1】如果输入值后面直接加加了$数字 直接上屏
            if (ImeEngine.Current.CandiList != null && ImeEngine.Current.CandiList.Count > 0)
            {
                // In embed mode 1 the code is set as composing text here only when the first
                // candidate is the command with this prefix; other mode-1 updates happen further
                // down.
                if (_embedType == 1 && ImeEngine.Current.CandiList[0].Chinese.Contains("$cmd(zacoci"))
                {
                    conn.SetComposingText(_buffer, 1);
                }
                else if (_embedType == 0)
                {
                    _floatCandiView?.ShowBuffer(_buffer);
                }

                ExtendCandi();
                // Hardware typing uses the float view; the soft keyboard shows the all-candidates
                // view when the "$" syntax asked for it and the candidate bar otherwise.
                if (IsHardwareKeyboard)
                {
                    ShowFloatCandi(forceShowAllCandi);
                }
                else
                {
                    if (forceShowAllCandi)
                    {
                        ShowAllCandiView();
                    }
                    else
                    {
                        _candiView?.ShowCandiList(false);
                    }
                }
            }

            // Modifier names count as one code unit: "alshift" has 7 characters but a length of 2,
            // and "lctrl" and "lalt" each count 1. Only the first matching name is subtracted.
            var length = _buffer.Length;
            if (_buffer.Contains("lshift"))
            {
                length = _buffer.Length - 5;
            }
            else if (_buffer.Contains("lctrl"))
            {
                length = _buffer.Length - 4;
            }
            else if (_buffer.Contains("lalt"))
            {
                length = _buffer.Length - 3;
            }

            // Stays the config's empty item unless a candidate's code ends with "$_"; such a
            // candidate is pushed at once, and the check below treats an Index of 0 or more as
            // found.
            var exactem = ConfigManager.EmptyMbItem;
            //省略符号, 无并列候选项
            if (ImeEngine.Current.CandiList?.Count > 0 &&
                ImeEngine.Current.CurrentIemMode == ImeMode.Normal ||
                (ImeEngine.Current.CandiList?.Count > 0 &&
                    ImeEngine.Current.CurrentIemMode == ImeMode.Leader
                    && ImeEngine.Current.CurrentText.Length > 1))
            {
                foreach (var item in ImeEngine.Current.CandiList)
                {
                    if (item is MaBiaoItem mbItem && !string.IsNullOrEmpty(mbItem.Code) && mbItem.Code.EndsWith("$_"))
                    {
                        exactem = mbItem;
                        break;
                    }
                }
            }


            if (exactem.Index >= 0)
            {
                Log.Warn(TAG, "$_强制上屏.....");
                var em = new List<BaseItem> { exactem };
                PushScreen(em, 0, true, "", false, false, true);
                return;
            }

            // Pushes the candidate requested by "$N" when the list is long enough; "abc$5" with
            // three candidates does nothing here.
            if (isSynonymCode && preItemIndex >= 0 && ImeEngine.Current.CandiList is not null && ImeEngine.Current.CandiList.Count > preItemIndex)
            {
                ConfigManager.Logger?.Log("转码$强制上屏 .....", null);
                PushScreen(ImeEngine.Current.CandiList, preItemIndex, true, "", false, false, true);
                return;
            }

            //【双检索且码长达到规定长度就上屏】
            if (ConfigManager.Current.AutoPush && ImeEngine.Current.CandiList != null && ConfigManager.Current.EnableDual && length >= ConfigManager.Current.DualCodeLength)
            {
                // With dual search, once the code reaches DualCodeLength and the first association
                // flag is 1 or 2, the first candidate is pushed.
                if (ImeEngine.Current.AssocIndex.Length > 0 && (ImeEngine.Current.AssocIndex[0] == 1 || ImeEngine.Current.AssocIndex[0] == 2))
                {
                    Log.Warn(TAG, "自动上屏【双检索唯一自动上屏】.....");
                    PushScreen(ImeEngine.Current.CandiList, 0, true, "", false, false, true);
                    return;
                }
            }

            //【1】（自动上屏施行方案）上屏范围内码长且无候选项(无忌讳)
            if (ConfigManager.Current.AutoPush && ImeEngine.Current.CandiList != null && !ImeEngine.Current.HasNextItem && ImeEngine.Current.CandiList.Count == 1 &&
                    length >= ConfigManager.Current.AutoPushCodeLength && length <= ConfigManager.Current.DingCodeLength)
            {
                //上屏候选项数量少于1个
                if (ConfigManager.Current.AutoPushWhenGEMaxLength == 1 || ConfigManager.Current.AutoPushWhenGEMaxLength == 2)
                {
                    // Push modes 1 and 2 push a unique candidate with no further items when the
                    // code length lies between AutoPushCodeLength and DingCodeLength: with both
                    // set to 4, a fourth key giving one match pushes it. Omni mode blocks this,
                    // and during an empty cut it needs EmptyAutoPush.
                    if (!ImeEngine.Current.OminiMode && (!ImeEngine.Current.EmptyCuted || (ImeEngine.Current.EmptyCuted && ConfigManager.Current.EmptyAutoPush)))
                    {
                        Log.Warn(TAG, "自动上屏【不超过顶屏码长】.....");
                        PushScreen(ImeEngine.Current.CandiList, 0, true, "", false, false, true);
                        return;
                    }
                }
            }
            // Push mode 3 pushes a unique candidate once the typed text equals the candidate's raw
            // code or is longer than it, with the same omni and empty-cut limits.
            if (ConfigManager.Current.AutoPush && ImeEngine.Current.CandiList != null && !ImeEngine.Current.HasNextItem && ImeEngine.Current.CandiList.Count == 1 && length >= ConfigManager.Current.AutoPushCodeLength && ConfigManager.Current.AutoPushWhenGEMaxLength == 3)
            {
                if (ImeEngine.Current.CandiList[0] is MaBiaoItem mbItem)
                {
                    if (ImeEngine.Current.CurrentText == mbItem.Code.RawCode() || (ImeEngine.Current.CurrentText != mbItem.Code.RawCode() && ImeEngine.Current.CurrentText.Length > mbItem.Code.RawCode().Length))
                    {
                        if (!ImeEngine.Current.OminiMode && (!ImeEngine.Current.EmptyCuted || (ImeEngine.Current.EmptyCuted && ConfigManager.Current.EmptyAutoPush)))
                        {
                            Log.Warn(TAG, "自动上屏【全码匹配】.....");
                            PushScreen(ImeEngine.Current.CandiList, 0, true, "", false, false, true);
                            return;
                        }
                    }
                }
            }
            
            //超过上屏码长上屏
            if (ConfigManager.Current.AutoPush && ImeEngine.Current.CandiList != null && !ImeEngine.Current.HasNextItem 
                && length > ConfigManager.Current.AutoPushCodeLength 
                && ImeEngine.Current.PreCandiList != null && ImeEngine.Current.PreCandiList.Count >= 1 && ImeEngine.Current.CandiList.Count == 1
                && ConfigManager.Current.AutoPushWhenGEMaxLength == 1
                && !ImeEngine.Current.OminiMode && !ImeEngine.Current.EmptyCuted)
            {
                //上屏候选项数量超过码长，则上屏
                //避免sisi五码进三的时候上黑也，输入4位的时候上屏
                //只在小键盘五码进三中使用该设置，仅用三码进3的场景
                //二码进三和一码进三,及四码五码进三都不必考虑
                Log.Warn(TAG, "自动上屏【超过上屏码长】.....");
                // Push mode 1 also pushes a unique candidate once the code is longer than
                // AutoPushCodeLength and previous candidates exist, outside omni mode and empty
                // cuts.
                PushScreen(ImeEngine.Current.CandiList, 0, true, "", false, false, true);
                return;
            }

            //2023-12-07 新增超过顶屏码长, 焦点字直接顶屏 
            //Empty判断为了上屏目标码长和空码
            if (ConfigManager.Current.AutoDing && ImeEngine.Current.CandiList != null && !ImeEngine.Current.HasNextItem && length > ConfigManager.Current.DingCodeLength && ImeEngine.Current.PreCandiList != null && ImeEngine.Current.PreCandiList.Count >= 1)
            {
                // Beyond DingCodeLength with previous candidates: if nothing matches now, or empty
                // mode under EmptyAction 2 started on this key, the first previous candidate is
                // pushed and the last key starts a new code. With DingCodeLength 4, a fifth key
                // "e" after "abcd" with no match pushes the "abcd" candidate and leaves "e".
                if (ImeEngine.Current.CandiList.Count == 0 || (!ImeEngine.Current.PreIsEmptyCuted && ImeEngine.Current.EmptyMode && ConfigManager.Current.EmptyAction == 2))
                {
                    //顶屏候选项数量少于1个
                    if (ConfigManager.Current.AutoPushWhenGEMaxLength == 1 || (!ConfigManager.Current.EmptyDing && ConfigManager.Current.AutoPushWhenGEMaxLength == 3 && ConfigManager.Current.ImeMode != 1 && (!ImeEngine.Current.PreHasNextItem || length == ConfigManager.Current.DingCodeLength + 1)))
                    {
                        Log.Warn(TAG, "自动顶屏【超过顶屏码长】.....");
                        var keptCode = _buffer.ToLower().Substring(length - 1);
                        PushScreen(ImeEngine.Current.PreCandiList, 0, true, "", false, true, true);
                        _buffer = keptCode;
                        if (_embedType == 1)
                        {
                            conn.SetComposingText(_buffer, 1);
                        }
                        else if (_embedType == 0)
                        {
                            _floatCandiView?.ShowBuffer(_buffer);
                        }

                        ProcessSearch();
                        return;
                    }
                }
            }
            //管人 mmug / 人->gu / 亻
            if (ConfigManager.Current.AutoDing && ImeEngine.Current.PreCandiList != null && !ImeEngine.Current.HasNextItem && ImeEngine.Current.PreCandiList.Count > 0 && ConfigManager.Current.DingCodeLength != 0 && length > ConfigManager.Current.DingCodeLength && ConfigManager.Current.AutoPushWhenGEMaxLength == 2)
            {
                // Push mode 2 dings past DingCodeLength whether or not the current code matches; a
                // DingCodeLength of 0 turns this off. There is no return after the recursive call,
                // but the remaining rules sit in the else branch.
                Log.Warn(TAG, "自动顶屏【强制顶屏】.....");
                var keptCode = _buffer.ToLower().Substring(length - 1);
                PushScreen(ImeEngine.Current.PreCandiList, 0, true, "", false, true, true);
                _buffer = keptCode;
                if (_embedType == 1)
                {
                    conn.SetComposingText(_buffer, 1);
                }
                else if (_embedType == 0)
                {
                    _floatCandiView?.ShowBuffer(_buffer);
                }

                ProcessSearch();
            }
            else
            {
                // Within the push range, a code with no candidates is cleared entirely under
                // EmptyAction 1, except in push mode 2.
                if (length >= ConfigManager.Current.AutoPushCodeLength && length <= ConfigManager.Current.DingCodeLength)
                {
                    //清空屏
                    if ((ImeEngine.Current.CandiList == null || ImeEngine.Current.CandiList.Count == 0) && ConfigManager.Current.AutoPushWhenGEMaxLength != 2 && ConfigManager.Current.EmptyAction == 1)
                    {
                        _buffer = string.Empty;
                        Log.Warn(TAG, "空码清屏");
                        ResetImeEngineState();
                        if (_candiView != null)
                        {
                            _candiView?.CleanCandiRegion();
                        }
                        else
                        {
                            CleanFloatCandi();
                        }
                        conn.SetComposingText(string.Empty, 1);
                        if (_embedType == 0)
                        {
                            _floatCandiView?.ShowBuffer(string.Empty);
                        }
                        return;
                    }
                }
                //如空码，则顶切分后的屏
                if (ConfigManager.Current.EmptyDing && length >= ConfigManager.Current.EmptyDingStartLength && ((ImeEngine.Current.CandiList == null || ImeEngine.Current.CandiList.Count == 0) && ConfigManager.Current.EmptyAction == 5))
                {
                    // EmptyAction 5 splits an unmatched code: the first EmptyDingPushLength
                    // characters are searched and their first candidate pushed, and the rest
                    // becomes the new code. With 2, "abcde" pushes the result of "ab" and
                    // continues with "cde". The buffer must be at least EmptyDingPushLength long.
                    ConfigManager.Logger?.Log("空码【顶码留码】.....", null);
                    var finalCode = _buffer.ToLower().Substring(0, ConfigManager.Current.EmptyDingPushLength);
                    var retainsCode = _buffer.ToLower().Substring(ConfigManager.Current.EmptyDingPushLength);
                    ImeEngine.Current.ProcessInput(finalCode, "");
                    PushScreen(ImeEngine.Current.CandiList, 0, true, "", false, false, true);
                    _buffer = retainsCode;
                    if (_embedType == 1)
                    {
                        conn.SetComposingText(_buffer, 1);
                    }
                    else if (_embedType == 0)
                    {
                        _floatCandiView?.ShowBuffer(_buffer);
                    }

                    ProcessSearch();
                    _newKeyMode = false;
                    return;
                }
                // Push mode 3 clears an unmatched code once it is longer than the push, ding and
                // empty limits.
                if (length > ConfigManager.Current.AutoPushCodeLength && length > ConfigManager.Current.DingCodeLength && length > ConfigManager.Current.EmptyMaxLength && ImeEngine.Current.EmptyMode && !ImeEngine.Current.HasNextItem && ConfigManager.Current.AutoPushWhenGEMaxLength == 3)
                {
                    _buffer = string.Empty;
                    Log.Warn(TAG, "空码【匹配上屏清屏】清屏.....");
                    ResetImeEngineState();
                    if (_candiView != null)
                    {
                        _candiView?.CleanCandiRegion();
                    }
                    else
                    {
                        CleanFloatCandi();
                    }
                    conn.SetComposingText(string.Empty, 1);
                    if (_embedType == 0)
                    {
                        _floatCandiView?.ShowBuffer(string.Empty);
                    }
                }
                else if (ConfigManager.Current.EmptyDing && length > ConfigManager.Current.EmptyDingLength && ConfigManager.Current.EmptyAction == 2 && ImeEngine.Current.PreCandiList != null && ImeEngine.Current.PreCandiList.Count > 0 && ImeEngine.Current.EmptyCuted)
                {
                    // EmptyAction 2 during an empty cut dings the previous first candidate once
                    // the code exceeds EmptyDingLength, keeping the last key.
                    Log.Warn(TAG, "空码【超过切分顶屏码长】.....");
                    var keptCode = _buffer.ToLower().Substring(length - 1);
                    PushScreen(ImeEngine.Current.PreCandiList, 0, true, "", false, false, true);
                    _buffer = keptCode;
                    if (_embedType == 1)
                    {
                        conn.SetComposingText(_buffer, 1);
                    }
                    else if (_embedType == 0)
                    {
                        _floatCandiView?.ShowBuffer(_buffer);
                    }
                    ProcessSearch();
                }
                else
                {
                    // EmptyAction 4 dings the previous candidates as soon as the current code has
                    // none.
                    if ((ImeEngine.Current.CandiList == null || ImeEngine.Current.CandiList.Count == 0) && ConfigManager.Current.EmptyAction == 4 && ImeEngine.Current.PreCandiList != null)
                    {
                        Log.Warn(TAG, "空码【强制顶屏】.....");
                        var keptCode = _buffer.ToLower().Substring(length - 1);
                        PushScreen(ImeEngine.Current.PreCandiList, 0, true, "", false, true, true);
                        _buffer = keptCode;
                        if (_embedType == 1)
                        {
                            conn.SetComposingText(_buffer, 1);
                        }
                        else if (_embedType == 0)
                        {
                            _floatCandiView?.ShowBuffer(_buffer);
                        }
                        ProcessSearch();
                        return;
                    }

                    // At or beyond the clear length, an unmatched code with no further items is
                    // wiped; otherwise only the display is updated.
                    if (length >= maxCleanLength)
                    {
                        //最大清屏码数
                        if (ImeEngine.Current.CandiList?.Count == 0 && !ImeEngine.Current.HasNextItem)
                        {
                            _buffer = string.Empty;
                            Log.Warn(TAG, "超过最大清屏码长,空码清屏...");
                            ResetImeEngineState();
                            if (_candiView != null)
                            {
                                _candiView?.CleanCandiRegion();
                            }
                            else
                            {
                                CleanFloatCandi();
                            }
                            conn.SetComposingText(string.Empty, 1);
                            if (_embedType == 0)
                            {
                                _floatCandiView?.ShowBuffer(string.Empty);
                            }
                        }
                        else
                        {
                            if (ImeEngine.Current.CandiList?.Count == 0)
                            {
                                if (_candiView != null)
                                {
                                    _candiView?.CleanCandiRegion();
                                }
                                else
                                {
                                    CleanFloatCandi();
                                }
                            }

                            if (_embedType == 2)
                            {
                                // Embed mode 2 composes the first candidate; a command candidate
                                // is shown as the content ZhiTongCommand resolves for it.
                                var ct = ImeEngine.Current.CandiList[0].Chinese;                            
                                if (!ct.Contains("$cmd"))
                                {
                                    conn.SetComposingText(ct, 1);
                                }
                                else
                                {
                                    var ctt = ZhiTongCommand.GetCandiContent(this, ct);
                                    conn.SetComposingText(ctt, 1);
                                }
                            }
                            else if (_embedType == 1)
                            {
                                conn.SetComposingText(ImeEngine.Current.EmptyCuted ? ImeEngine.Current.EmptyCutDisplayCode : _buffer, 1);
                            }
                            else if (_embedType == 0)
                            {
                                _floatCandiView?.ShowBuffer(ImeEngine.Current.EmptyCuted ? ImeEngine.Current.EmptyCutDisplayCode : _buffer);
                            }
                        }
                    }
                    else
                    {
                        // Below the clear length only the display changes: an empty cut shows
                        // EmptyCutDisplayCode, and otherwise the display follows _embedType as
                        // above.
                        if (ImeEngine.Current.CandiList == null || ImeEngine.Current.CandiList.Count == 0)
                        {
                            if (_candiView != null)
                            {
                                _candiView?.CleanCandiRegion();
                            }
                            else
                            {
                                CleanFloatCandi();
                            }
                        }

                        if (ImeEngine.Current.EmptyCuted)
                        {
                            if (_embedType == 1)
                            {
                                conn.SetComposingText(ImeEngine.Current.EmptyCutDisplayCode, 1);
                            }
                            else if (_embedType == 0)
                            {
                                _floatCandiView?.ShowBuffer(ImeEngine.Current.EmptyCutDisplayCode);
                            }
                            else if (_embedType == 2)
                            {
                                if (ImeEngine.Current.CandiList?.Count > 0)
                                {
                                    var ct = ImeEngine.Current.CandiList[0].Chinese;
                                    conn.SetComposingText(ct, 1);
                                }
                            }
                        }
                        else
                        {
                            if (_embedType == 2)
                            {
                                if (ImeEngine.Current.CandiList?.Count > 0)
                                {
                                    var ct = ImeEngine.Current.CandiList[0].Chinese;
                                    if (!ct.Contains("$cmd"))
                                    {
                                        conn.SetComposingText(ct, 1);
                                    }
                                    else
                                    {
                                        var ctt = ZhiTongCommand.GetCandiContent(this, ct);
                                        conn.SetComposingText(ctt, 1);
                                    }
                                }
                            }
                            else if (_embedType == 1)
                            {
                                conn.SetComposingText(_buffer, 1);
                            }
                            else if (_embedType == 0)
                            {
                                _floatCandiView?.ShowBuffer(_buffer);
                            }
                        }
                    }

                }
            }
        }
#pragma warning restore 162

        /// <summary>
        /// 处理提交
        /// </summary>
        public void DealCommit()
        {
            // Enter. A pending code is committed as typed (full width when EnableQuan, without the
            // leading lead key in leader mode) and composing ends. Without a code, an editor with
            // no action or with the no-enter-action flag gets an Enter key pair, so multi-line
            // fields receive a newline; other editors run their IME action such as search or send.
            int noEnterAction = (int)ImeFlags.NoEnterAction;
            int actionMask = (int)ImeAction.ImeMaskAction;
            int actionNone = (int)ImeAction.None;
            var conn = CurrentInputConnection;
            if (!string.IsNullOrEmpty(_buffer))
            {
                // Characters listed in BanJiaoList map by index to QuanJiaoList; unlisted ones are
                // dropped, and if none map the code is kept unchanged. "a1" with only 'a' listed
                // yields just the full-width form of 'a'.
                if (ConfigManager.Current.EnableQuan)
                {
                    var quan = string.Empty;
                    foreach (char dChar in _buffer)
                    {
                        var index = ConfigManager.BanJiaoList.IndexOf(dChar, StringComparison.InvariantCulture);
                        if (index >= 0)
                        {
                            quan += ConfigManager.QuanJiaoList[index];
                        }
                    }
                    if (!string.IsNullOrEmpty(quan))
                    {
                        _buffer = quan;
                    }
                }

                if (ImeEngine.Current.CurrentIemMode == ImeMode.Leader)
                    _buffer = _buffer.Substring(1);
                conn.CommitText(_buffer, 1);
                ClearScreen(false);
                if (_embedType == 0)
                {
                    _floatCandiView?.ShowBuffer(_buffer);
                }
                HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = _buffer, Code = _buffer }, false);
                _cmdInputCmd = string.Empty;
                return;
            }
            if (CrossInputMode && ConfigManager.Current.CrossInput)
            {
                CrossInputTools.BroadcastMsg(new CrossInputMessage { Command = CrossInputCommand.KeyEvent, KeyCode = KeyType.Enter });
            }

            //2023-07-29 主要用于编辑多行文本
            if (CurrentInputEditorInfo != null && (((int)CurrentInputEditorInfo.ImeOptions & actionMask) == actionNone || ((int)CurrentInputEditorInfo.ImeOptions & noEnterAction) == noEnterAction))
            {
                // Reached when the masked action is None or the no-enter-action flag is set; an
                // editor with a search action plus that flag still ends here because the flag test
                // alone suffices.
                var when = DateTime.Now.ToFileTimeUtc();
                var down = new KeyEvent(when, when, KeyEventActions.Down, Keycode.Enter, 0);
                conn.SendKeyEvent(down);
                down.Dispose();
                var up = new KeyEvent(when, when, KeyEventActions.Up, Keycode.Enter, 0);
                conn.SendKeyEvent(up);
                up.Dispose();
                HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = "\n", Code = "enter" }, false);
                ClearScreen(false);
            }
            else
            {
                // The masked action, such as Go or Send, is performed by the editor.
                conn.PerformEditorAction((ImeAction)((int)CurrentInputEditorInfo.ImeOptions & actionMask));
            }
        }

        /// <summary>
        /// Replaces text already committed: composing text is emptied, deleteItem.Length characters
        /// before the cursor are removed and pushItem committed. HistoryInput is cleared and
        /// receives only pushItem, so earlier pushes can no longer be undone; the buffer ends
        /// empty.
        /// </summary>
        public void FixPushScreen(string deleteItem, string pushItem)
        {
            var conn = CurrentInputConnection;
            conn.SetComposingText(string.Empty, 1);

            if (!string.IsNullOrEmpty(deleteItem))
            {
                var length = deleteItem.Length;
                conn.DeleteSurroundingText(length, 0);
            }
            if (!string.IsNullOrEmpty(pushItem))
            {
                conn.CommitText(pushItem, 1);
            }
            if (CrossInputMode && ConfigManager.Current.CrossInput)
            {
                CrossInputTools.BroadcastMsg(new CrossInputMessage { Command = CrossInputCommand.FixInputText, DeleteLen = deleteItem.Length, InputContent = pushItem });
            }
            //转码以前的记录全部删除，无法撤销
            HistoryInput.Clear();
            HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = pushItem, Code = "" }, false);
            _buffer = string.Empty;
        }

        /// <summary>
        /// 处理导数
        /// </summary>
        private void DealLeadNumber()
        {
            // Builds candidates for leader input "'" followed by a number or expression. input
            // drops the quote; two dots without operators read as a date (plus a lunar form within
            // the supported range), a trailing third dot gives a year-month form, a plain number
            // gives money, hex, history and Unicode candidates, and anything else is evaluated as
            // script arithmetic.
            var conn = CurrentInputConnection;
            if (_embedType == 1 || _embedType == 2)
            {
                conn.SetComposingText(_buffer, 1);
            }
            else if (_embedType == 0)
            {
                _floatCandiView?.ShowBuffer(_buffer);
            }
            // 清空计算器结果
            ImeEngine.Current.FullCandiList = null;
            ImeEngine.Current.CandiList?.Clear();
            var input = _buffer.Substring(1);
            // Matches digits, an optional single non-operator character and an optional decimal
            // part, so "12" and "12.5" match while "1+2" does not.
            var numberMatch = Regex.Match(input, "^\\d+[^+\\-*/]?(\\.\\d+)?$", RegexOptions.IgnoreCase);
            // A date needs exactly two dots, no operator and no trailing dot, and must parse with
            // DateTime.TryParse in the current culture.
            if (input.Count(s => s == '.') == 2 && !input.Any(_ => "+-*/".IndexOf(_) >= 0) && !input.EndsWith(".") && DateTime.TryParse(input, out var date))
            {
                // 没计算符号的YYYY年MM月DD日日期输出，直接输出为日期格式
                ImeEngine.Current.CandiList?.Add(new MaBiaoItem { Chinese = date.ToString(ConfigManager.Current.LeadDateFormat), Index = 1 });
                // The lunar form is added only inside the fixed range below; outside it only the
                // calendar form appears.
                if (date >= new DateTime(1901, 2, 19) && date <= new DateTime(2101, 1, 28, 23, 59, 59, 999).AddTicks(9999))
                {
                    // 超出农历转换支持的时间范围，就只有日历没有农历了
                    var chineseDateTime = new ChineseDateTime(date);
                    ImeEngine.Current.CandiList?.Add(new MaBiaoItem { Chinese = chineseDateTime.ToChineseString(), Index = 1 });
                }
            }
            else if (input.Count(s => s == '.') == 2 && input.EndsWith(".") && DateTime.TryParse(input.Substring(0, input.Length - 1), out date))
            {
                // 没计算符号的YYYY年MM月日期输出，直接农历格式
                var DateTimeformat = ConfigManager.Current.LeadDateFormat.Remove(ConfigManager.Current.LeadDateFormat.IndexOf("月", StringComparison.Ordinal) + 1);
                ImeEngine.Current.CandiList?.Add(new MaBiaoItem { Chinese = date.ToString(DateTimeformat), Index = 1 });
                if (date >= new DateTime(1901, 2, 19) && date <= new DateTime(2101, 1, 28, 23, 59, 59, 999).AddTicks(9999))
                {
                    var chineseDateTime = new ChineseDateTime(date);
                    ImeEngine.Current.CandiList?.Add(new MaBiaoItem { Chinese = chineseDateTime.ToChineseString(), Index = 1 });
                }
            }
            else if (numberMatch.Success)
            {
                // 没计算符号纯数字的金额以及16进制输出
                if (double.TryParse(input, out var money))
                {
                    var monyeConvert = new MoneyConverter(money);
                    ImeEngine.Current.CandiList?.Add(new MaBiaoItem { Chinese = monyeConvert.Convert(), Index = 1 });
                    // Hex output needs an integer and NumberTo16: 255 gives "FF" and 10 gives "A",
                    // padded to "0A" so the digits come in pairs.
                    if (!input.Contains(".") && ConfigManager.Current.NumberTo16)
                    {
                        var iNumber = input.ToInt32();
                        var hex = iNumber.ToString("X");

                        if (hex.Length % 2 != 0)
                        {
                            hex = "0" + hex;
                        }
                        ImeEngine.Current.CandiList?.Add(new MaBiaoItem { Chinese = hex, Index = 2 });
                    }
                }
                // For 1 to 9 with history shown, the last concatenation of that many recent pushes
                // is inserted at position 1.
                if (int.TryParse(input, out var intVal) && ConfigManager.Current.LeadShowHistory)
                {
                    if (intVal > 0 && intVal < 10)
                    {
                        if (HistoryInput.Length > 0)
                        {
                            var hic = HistoryInput.Concat(intVal, true).LastOrDefault();
                            if (!string.IsNullOrEmpty(hic))
                            {
                                ImeEngine.Current.CandiList?.Insert(1, new MaBiaoItem { Chinese = hic, Index = 1 });
                            }
                        }
                    }
                }
                // A valid Unicode scalar value (up to 0x10FFFF, surrogates excluded) adds its
                // character at position 1. Both inserts use position 1, so for "5" with every
                // option on the list ends as [money, U+0005, history, "05"].
                if (int.TryParse(input, out var intUni) && ConfigManager.Current.UnicodeSupport
                    && intUni >= 0 && intUni <= 0x10FFFF && (intUni < 0xD800 || intUni > 0xDFFF))
                {
                    ImeEngine.Current.CandiList?.Insert(1, new MaBiaoItem { Chinese = char.ConvertFromUtf32(intUni), Index = 1 });
                }
            }
            else
            {
                // 计算符号计算表达式
                try
                {
                    // The expression runs inside a script try/catch, and the result is rounded to
                    // five decimals and printed with the invariant culture: "'1+2*3" gives
                    // "1+2*3=7" and "7". Evaluation errors are swallowed and leave the list empty.
                    var result = Math.Round(_jsEngine.Evaluate($@"try {{
            {input}
        }} catch (e) {{
            console.error('js异常: ' + getExceptionMessage(e));
        }}
    ").ToString().ToDouble(0), 5);
                    var resultText = result.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    ImeEngine.Current.CandiList?.Add(new MaBiaoItem { Chinese = $"{input}={resultText}", Index = 1 });
                    ImeEngine.Current.CandiList?.Add(new MaBiaoItem { Chinese = resultText, Index = 1 });
                }
                catch (Jint.Runtime.JavaScriptException)
                {
                    // ignored
                }
                catch (JintException)
                {
                    // ignored
                }
                catch (Java.Lang.Exception lex)
                {
                    // ignored
                }
            }

            // The full list points at the same list object; the bar or float view then shows it,
            // or is cleared when it is empty.
            ImeEngine.Current.FullCandiList = ImeEngine.Current.CandiList;
            if (_candiView != null)
            {
                if (ImeEngine.Current.CandiList?.Count > 0)
                {
                    _candiView?.ShowCandiList(false);
                }
                else
                {
                    _candiView?.CleanCandiRegion();
                }
            }
            else
            {
                if (ImeEngine.Current.CandiList?.Count > 0)
                {
                    ShowFloatCandi();
                }
                else
                {
                    CleanFloatCandi();
                }
            }
        }

        /// <summary>
        /// 设置编辑框文本
        /// </summary>
        /// <param name="item"></param>
        public void SetComsingText(string item)
        {
            // Sets both _buffer and the editor's composing text to item.
            _buffer = item;
            CurrentInputConnection.SetComposingText(item, 1);
        }

        /// <summary>
        /// 推送字符串
        /// </summary>
        /// <param name="item"></param>
        /// <param name="addHistory"></param>
        /// <param name="assocAfterPush"></param>
        public void PushString(string item, bool addHistory = true, bool assocAfterPush = true)
        {
            // Commits text typed directly rather than chosen from candidates. In leader mode a
            // digit after "'" or any input in lead-number mode goes to DealLeadNumber; otherwise
            // leader state is reset, the text goes through AdjustPairSymbol (symbol mapping,
            // pairing, history when addHistory) and association optionally starts.
            if (ImeEngine.Current.CurrentIemMode == ImeMode.Leader && (ConfigManager.NumberList.Contains(item) && _buffer.Length == 1 && _buffer == "'" || _numberAfterLead))
            {
                _numberAfterLead = true;
                _buffer += item;
                DealLeadNumber();
            }
            else
            {
                var conn = CurrentInputConnection;
                ImeEngine.Current.CurrentIemMode = ImeMode.Normal;
                ImeEngine.Current.FirstCharIsLeadKey = false;
                ImeEngine.Current.FirstKeyCode = 0;
                AdjustPairSymbol(item, conn, addHistory);
                if (assocAfterPush)
                {
                    StartAssocWhenPush();
                }
            }
        }

        /// <summary>
        /// Pushes one item as a candidate list of one, with association and cleaning on.
        /// </summary>
        public void PushContent(BaseItem item)
        {
            PushScreen(new List<BaseItem> { item }, 0, true, "", false, false, true);
        }
        /// <summary>
        /// Commits list[index]. Leader state survives only with lead. A "$cmd" text is run first
        /// and may rewrite the text or consume the push; paired symbols commit both halves;
        /// otherwise history-based correction, prefix removal for dual or association items,
        /// history recording, cross-input broadcast and the commit happen, followed by either a new
        /// search on the pushed text or association. An index outside the list resets everything
        /// and may commit emptyAppendChar instead.
        /// </summary>
        public void PushScreen(List<BaseItem> list, int index = 0, bool startAssoc = true, string emptyAppendChar = "", bool lead = false, bool ding = false, bool cleanList = true)
        {
            #region 候选上屏
            _numberAfterLead = false;
            var conn = CurrentInputConnection;

            //正常模式才能处理构词，出现在候选项的构词一定是正常模式下的构词
            if (!lead)
            {
                ImeEngine.Current.CurrentIemMode = ImeMode.Normal;
                ImeEngine.Current.FirstCharIsLeadKey = false;
                ImeEngine.Current.FirstKeyCode = 0;
            }
            if (list != null && list.Count > index)
            {
                // Compared by reference, so only the very object ProcessSearch appended counts as
                // the auto-word.
                var mbItem = list[index] as MaBiaoItem;
                if (mbItem == _autoWordItem)
                {
                    MbEditor.Current.AddItem(_autoWordItem, ConfigManager.Current.SysAutoWordFilePath, false);
                    HistoryInput.ClearAutoWordList();
                }
                var chi = list[index].Chinese;
                int assocType = 0;
                int deleteType = 0;
                // AssocIndex and DeletePrefixIndex run parallel to the candidate list; an index
                // past their end counts as 0.
                if (index < ImeEngine.Current.AssocIndex.Length)
                {
                    assocType = ImeEngine.Current.AssocIndex[index];
                }
                if (index < ImeEngine.Current.DeletePrefixIndex.Length)
                {
                    deleteType = ImeEngine.Current.DeletePrefixIndex[index];
                }
                //保存原始码,用于强制顶屏
                var rawCode = _buffer;
                // From here _buffer holds the text to commit rather than the code; rawCode keeps
                // the code for history records.
                _buffer = chi;
                var pushDefault = true;
                var clean = false;
                _newKeyMode = false;
                var selectItem = list[index];
                if (_buffer.Contains("$cmd")) //中文逗号导致无法匹配值，应该用冒号(
                {
                    (pushDefault, _cmdInputCmd, clean) = ZhiTongCommand.ProcessCommand(this, _buffer, ref _buffer);

                    //2024-04-07 排除编辑命令
                    _newKeyMode = clean;
                    // A command that neither pushes nor cleans is recorded here; the {last_0}
                    // filter records the previous push's text instead of the command.
                    if (!pushDefault && !clean)
                    {

                        //筛选器不应该维护上一次压屏记录
                        if (selectItem.Chinese.StartsWith("$cmd({last_0}") && selectItem.Chinese.EndsWith(")"))
                        {
                            HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = HistoryInput.Get(0)?.Chinese, Code = rawCode, PushScreen = pushDefault });
                        }
                        else
                        {
                            HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = selectItem.Chinese, Code = rawCode });
                        }
                    }
                    // A command input string empties the buffer and, with cleanList, resets the
                    // engine while honouring lead.
                    if (!string.IsNullOrEmpty(_cmdInputCmd))
                    {
                        _buffer = string.Empty;
                        if (cleanList)
                        {
                            ResetImeEngineState(lead);
                        }
                    }
                }

                var isPairSymbol = false;
                if (_candiView != null)
                {
                    isPairSymbol = _candiView.Keyboard.PairSymbol;
                }
                // With pairing on and the text an opening symbol, both halves are committed and a
                // left arrow puts the cursor between them. The passed list is cleared, which
                // empties the engine's own list when that was the argument.
                if (ConfigManager.PAIR_SYMBOL.TryGetValue(_buffer, out var symbol) && isPairSymbol)
                {
                    list.Clear();
                    conn?.CommitText(_buffer + symbol, 1);
                    if (CrossInputMode && ConfigManager.Current.CrossInput)
                    {
                        CrossInputTools.BroadcastMsg(new CrossInputMessage { Command = CrossInputCommand.InputText, InputContent = _buffer + symbol });
                    }
                    var when = DateTime.Now.ToFileTimeUtc();
                    var down = new KeyEvent(when, when, KeyEventActions.Down, Keycode.DpadLeft, 0);
                    conn.SendKeyEvent(down);
                    down.Dispose();
                    var up = new KeyEvent(when, when, KeyEventActions.Up, Keycode.DpadLeft, 0);
                    conn.SendKeyEvent(up);
                    up.Dispose();
                    HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = chi, Code = rawCode }, false);
                    _buffer = string.Empty;
                    return;
                }
                var prefix = string.Empty;
                var remove = false;
                if (pushDefault)
                {
                    // Recent pushes joined as strings (FixHistory of them) are each tried with the
                    // new text by FixTools.AutoFix; the first hit replaces the old text through
                    // FixPushScreen and records original and replacement for Recover. With no
                    // history, the new text alone is tried.
                    var history = HistoryInput.Concat(ConfigManager.Current.FixHistory, false);
                    var allow = false;
                    if (ConfigManager.Current.EnableFix)
                    {
                        if (history != null && history.Count > 0)
                        {
                            foreach (var item in history)
                            {
                                var value = FixTools.AutoFix(item, chi, out var find, out var del, true);
                                if (find)
                                {
                                    ConfigManager.Current.OriginItem = (item + chi);
                                    ConfigManager.Current.ReplaceItem = value;

                                    FixPushScreen(del, value);
                                    allow = true;
                                    break;
                                }
                                else
                                {
                                    // A miss on one history string clears the recorded pair; a
                                    // later hit in the loop sets it again.
                                    ConfigManager.Current.OriginItem = string.Empty;
                                    ConfigManager.Current.ReplaceItem = string.Empty;
                                }
                            }
                        }
                        else
                        {
                            var value = FixTools.AutoFix("", chi, out var find, out var del, true);
                            //拦截非法拼接入特定词库的请求,这样就不会在网址后面拼接非法字符串
                            if (find)
                            {
                                ConfigManager.Current.OriginItem = chi;
                                ConfigManager.Current.ReplaceItem = value;

                                FixPushScreen(del, value);
                                allow = true;
                            }
                        }
                    }

                    // Dual and association candidates may carry a prefix to delete; it is removed
                    // only when the item asks for it and both parallel flags for this index are 1,
                    // by deleting the prefix and committing the text in its place.
                    if (selectItem is DualMbItem dualItem)
                    {
                        clean = dualItem.RemovePrefix;
                        prefix = dualItem.Prefix;
                    }
                    else if (selectItem is AssocMbItem assocItem)
                    {
                        clean = assocItem.RemovePrefix;
                        prefix = assocItem.Prefix;
                    }
                    if (!string.IsNullOrEmpty(prefix) && clean && assocType == 1 && deleteType == 1)
                    {
                        ConfigManager.Current.OriginItem = prefix;
                        ConfigManager.Current.ReplaceItem = _buffer;
                        FixPushScreen(prefix, _buffer);
                    }
                    else
                    {
                        // Without a correction hit, the push goes to history; commands are
                        // recorded by their command text, except the {last_0} filter, which
                        // records the resolved text.
                        if (!allow)
                        {
                            if (chi.StartsWith("$cmd") && chi.EndsWith(")"))
                            {
                                //这种首次不处理,因为没有上一次，例如$cmd(last_0) 该命令在history remove的时候被删除了
                                if (selectItem.Chinese.StartsWith("$cmd({last_0") && selectItem.Chinese.EndsWith(")"))
                                {
                                    HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = _buffer, Code = rawCode }, false);
                                }
                                else
                                {
                                    HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = selectItem.Chinese, Code = rawCode }, false);
                                }
                            }
                            else
                            {
                                HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = chi, Code = rawCode }, false);
                            }
                        }
                    }
                    // Under EmptyAction 2 during an empty cut, a plain push lets the engine
                    // rewrite the chosen item first, and its text is committed.
                    if (ConfigManager.Current.EmptyAction == 2 && ImeEngine.Current.EmptyCuted && !ding && string.IsNullOrEmpty(prefix) && !string.IsNullOrEmpty(_buffer))
                    {
                        //兼容码表格式|筛选器要求的形式
                        var item = ImeEngine.Current.ReplaceItem(index, list[index]);
                        _buffer = item.Chinese;
                    }
                    if (CrossInputMode && ConfigManager.Current.CrossInput)
                    {
                        CrossInputTools.BroadcastMsg(new CrossInputMessage { Command = CrossInputCommand.InputText, InputContent = _buffer });
                    }
                    conn.CommitText(_buffer, 1);
                    // Cleaning candidates start a fresh search on the committed text instead of
                    // association.
                    if (clean)
                    {
                        //点击联系人和手机号的时候不联想
                        if (cleanList)
                        {
                            ResetImeEngineState(lead);
                        }
                        //置换状态
                        ReplaceBuffer(_buffer);
                        return;
                    }
                    //start association
                    if (ConfigManager.Current.EmptyAction == 2 && ImeEngine.Current.EmptyMode && ImeEngine.Current.EmptyCuted)
                    {
                        // Association is seeded with an empty string after an optional reset; & on
                        // two bools evaluates both sides and works as a logical and.
                        if (cleanList)
                        {
                            ResetImeEngineState(lead);
                        }
                        if (ConfigManager.Current.EnableAssoc & startAssoc)
                        {
                            ImeEngine.Current.StartAssoc("");
                        }
                    }
                    else if (ConfigManager.Current.EnableAssoc & startAssoc)
                    {
                        if (cleanList)
                        {
                            ResetImeEngineState(lead);
                        }
                        ImeEngine.Current.StartAssoc("");
                    }
                    else if (cleanList)
                    {
                        ResetImeEngineState(lead);
                    }                    
                }
                else
                {
                    // When a command consumed the push, only a requested prefix deletion and an
                    // empty commit that ends composing take place; a cleaning command then
                    // searches again on the buffer it left.
                    if (selectItem is DualMbItem dualItem)
                    {
                        clean = dualItem.RemovePrefix;
                        prefix = dualItem.Prefix;
                    }
                    else if (selectItem is AssocMbItem assocItem)
                    {
                        clean = assocItem.RemovePrefix;
                        prefix = assocItem.Prefix;
                    }
                    if (!string.IsNullOrEmpty(prefix) && clean && assocType == 1 && deleteType == 1)
                    {
                        DeleteContent(prefix);
                    }
                    ImeEngine.Current.CurrentText = string.Empty;
                    conn.CommitText("", "".Length);
                    if (!clean && string.IsNullOrEmpty(_cmdInputCmd))
                    {
                        _buffer = string.Empty;
                    }

                    if (clean)
                    {
                        ImeEngine.Current.CandiList?.Clear();
                        ImeEngine.Current.PreCandiList?.Clear();
                        if (!string.IsNullOrEmpty(_buffer))
                        {
                            ReplaceBuffer(_buffer);
                        }
                        return;
                    }
                }

                // Shows association results if any, otherwise clears the display; the buffer ends
                // empty.
                if (_candiView != null)
                {
                    if (ImeEngine.Current.AssocSuccess)
                    {
                        _candiView?.ShowCandiList(false);
                    }
                    else
                    {
                        _candiView?.CleanCandiRegion();
                    }
                }
                else
                {
                    if (ImeEngine.Current.AssocSuccess)
                    {
                        ShowFloatCandi();
                    }
                    else
                    {
                        CleanFloatCandi();
                    }
                }
                _buffer = string.Empty;
                if (_embedType == 0 & cleanList)
                {
                    _floatCandiView?.ShowBuffer(_buffer);
                }

            }
            else
            {
                // Nothing to push. With emptyAppendChar and a pending code, the code is dropped
                // and nothing appended; without a pending code the character is committed, in
                // full-width form when EnableQuan maps it, and recorded.
                ResetImeEngineState();
                if (_candiView != null)
                {
                    _candiView?.CleanCandiRegion();
                }
                else
                {
                    CleanFloatCandi();
                }

                if (!string.IsNullOrEmpty(emptyAppendChar))
                {
                    if (!string.IsNullOrEmpty(_buffer))
                    {
                        _buffer = string.Empty;
                        conn.CommitText("", 1);
                        return;
                    }
                    //2024-04-08 快捷键
                    if (ConfigManager.Current.EnableQuan)
                    {
                        var quanIndex = ConfigManager.BanJiaoList.IndexOf(emptyAppendChar, StringComparison.Ordinal);
                        if (quanIndex >= 0)
                        {
                            emptyAppendChar = ConfigManager.QuanJiaoList[quanIndex].ToString();
                        }
                    }
                    conn.CommitText(emptyAppendChar, 1);
                    HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = emptyAppendChar, Code = emptyAppendChar }, false);
                }
            }
            #endregion
        }
        /// <summary>
        /// Commits the raw code as text and resets the engine and candidates; a Java exception
        /// stops the remaining steps without a log.
        /// </summary>
        public void CommitBuffer()
        {
            try
            {
                CurrentInputConnection.CommitText(_buffer, 1);
                _buffer = string.Empty;
                ResetImeEngineState();
                if(_candiView!=null)
                {
                    _candiView?.CleanCandiRegion();
                }
                else
                {
                    CleanFloatCandi();
                }
            }
            catch (Java.Lang.Exception)
            {

            }
        }

        /// <summary>
        /// Keeps the composing text in the editor as committed text and resets the same state as
        /// CommitBuffer.
        /// </summary>
        public void FinishComposingText()
        {
            try
            {
                CurrentInputConnection.FinishComposingText();
                _buffer = string.Empty;
                ResetImeEngineState();
                if (_candiView != null)
                {
                    _candiView?.CleanCandiRegion();
                }
                else
                {
                    CleanFloatCandi();
                }
            }
            catch (Java.Lang.Exception)
            {

            }
        }

        /// <summary>
        /// 清屏
        /// </summary>
        public void ClearScreen(bool commit = true)
        {
            // Composing text is dropped only when nothing is selected, so a selection stays in
            // place; commit adds an empty commit with cursor position 0. The engine and candidate
            // display are reset unless an exception occurs first.
            try
            {
                var conn = CurrentInputConnection;
                if (conn != null)
                {
                    if (string.IsNullOrEmpty(conn.GetSelectedText(GetTextFlags.None)))
                    {
                        conn.SetComposingText(string.Empty, 0);
                        conn.FinishComposingText();
                        _buffer = string.Empty;
                    }
                    if (commit)
                    {
                        conn.CommitText("", "".Length);
                    }
                    _numberAfterLead = false;
                }
                ResetImeEngineState();
                if (_candiView != null)
                {
                    _candiView?.CleanCandiRegion();
                }
                else
                {
                    CleanFloatCandi();
                }
            }
            catch (Java.Lang.Exception)
            {

            }
        }

        /// <summary>
        /// Empties the text and both candidate lists and clears association success. Leader-key
        /// state is kept when lead is passed or while DingChar has _keepLeaderMode set.
        /// </summary>
        public void ResetImeEngineState(bool lead = false)
        {
            ImeEngine.Current.CurrentText = string.Empty;
            ImeEngine.Current.FullCandiList = null;
            ImeEngine.Current.CandiList?.Clear();
            ImeEngine.Current.PreCandiList?.Clear();
            if (!lead && !_keepLeaderMode)
            {
                ImeEngine.Current.FirstKeyCode = 0;
                ImeEngine.Current.FirstCharIsLeadKey = false;
                ImeEngine.Current.CurrentIemMode = ImeMode.Normal;
            }
            ImeEngine.Current.AssocSuccess = false;
        }
        /// <summary>
        /// Adds to the app's clip history, not to the system clipboard.
        /// </summary>
        public void SetClipText(string text)
        {
            try
            {
                ClipTools.AddItem(text);
            }
            catch (Java.Lang.Exception)
            {

            }
        }

        /// <summary>
        /// Asks the editor to copy, then collapses the selection to its end. If extracted text is
        /// unavailable and text is selected, the cursor goes to the offset given by the length of
        /// the text before the cursor.
        /// </summary>
        public void Copy()
        {
            var inputConnection = CurrentInputConnection;
            var copyMode = global::Android.Resource.Id.Copy;
            inputConnection.PerformContextMenuAction(copyMode);
            var et = inputConnection.GetExtractedText(new ExtractedTextRequest(), GetTextFlags.None);
            if (et != null)
            {
                if (et.SelectionStart != et.SelectionEnd)
                {
                    inputConnection.SetSelection(et.SelectionEnd, et.SelectionEnd);
                }
            }
            else
            {
                var select = inputConnection.GetSelectedText(GetTextFlags.None);
                if (select != null && select.Length > 0)
                {
                    var length = inputConnection.GetTextBeforeCursor(int.MaxValue, GetTextFlags.None)?.Length ?? 0;
                    inputConnection.SetSelection(length, length);
                }
            }
        }

        /// <summary>
        /// Commits the clipboard text and records it with a false third argument.
        /// </summary>
        public void Paste()
        {
            var conn = CurrentInputConnection;
            if (_manager != null && !string.IsNullOrEmpty(_manager.Text))
            {
                conn.CommitText(_manager.Text, 1);
                HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = _manager.Text, Code = _manager.Text }, false, false);
            }
        }

        /// <summary>
        /// The selection is removed by an empty commit, history is cleared, and the removed text
        /// becomes the clipboard text.
        /// </summary>
        public void Cut()
        {
            var inputConnection = CurrentInputConnection;
            if (_manager != null)
            {
                var select = inputConnection.GetSelectedText(GetTextFlags.None);
                inputConnection.CommitText("", 1);
                HistoryInput.Clear();
                _manager.Text = select;
            }
        }

        /// <summary>
        /// Runs the editor's select-all context action.
        /// </summary>
        public void SelectAll()
        {
            var inputConnection = CurrentInputConnection;
            var selectMode = global::Android.Resource.Id.SelectAll;
            inputConnection.PerformContextMenuAction(selectMode);
        }

        /// <summary>
        /// 移动方向
        /// 0.上，1.下，2.左, 3.右
        /// </summary>
        /// <param name="direction"></param>
        public void Move(int direction)
        {
            // direction is added to DpadUp, relying on Android's key order Up, Down, Left, Right,
            // so 2 becomes DpadLeft. When _directHandler is 0, up or left stops at the start and
            // down or right at the end unless text is selected.
            var conn = CurrentInputConnection;
            if (_directHandler == 0)
            {
                if (direction == 2 || direction == 0)
                {
                    var textBefore = conn.GetTextBeforeCursorFormatted(1, GetTextFlags.None);
                    var selected = conn.GetSelectedTextFormatted(GetTextFlags.None);
                    if ((textBefore == null || textBefore.Length() == 0) && (selected == null || selected.Length() == 0))
                    {
                        return;
                    }
                }
                else if (direction == 3 || direction == 1)
                {
                    var textAfter = conn.GetTextAfterCursorFormatted(1, GetTextFlags.None);
                    var selected = conn.GetSelectedTextFormatted(GetTextFlags.None);
                    if ((textAfter == null || textAfter.Length() == 0) && (selected == null || selected.Length() == 0))
                    {
                        return;
                    }
                }
            }

            var when = DateTime.Now.ToFileTimeUtc();
            var down = new KeyEvent(when, when, KeyEventActions.Down, Keycode.DpadUp + direction, 0);
            conn.SendKeyEvent(down);
            down.Dispose();
            var up = new KeyEvent(when, when, KeyEventActions.Up, Keycode.DpadUp + direction, 0);
            conn.SendKeyEvent(up);
            up.Dispose();
        }
        /// <summary>
        /// Key code 0 is ignored, and Del also records a back step in history. Only the down event
        /// is sent; SendKeyUp sends the matching up.
        /// </summary>
        public void SendKeyDown(int keyCode)
        {
            if (keyCode == 0)
            {
                return;
            }
            if (keyCode == (int)Keycode.Del)
            {
                HistoryInput.Add(new HistoryInputModel() { Operation = UserOperation.KEYDOWN, KeyChar = "back", KeyCode = -5 }, false);
            }
            var conn = CurrentInputConnection;
            var when = DateTime.Now.ToFileTimeUtc();
            var down = new KeyEvent(when, when, KeyEventActions.Down, (Keycode)keyCode, 0);
            conn.SendKeyEvent(down);
            down.Dispose();
        }
        public void SendKeyUp(int keyCode)
        {
            if (keyCode == 0)
            {
                return;
            }
            var conn = CurrentInputConnection;
            var when = DateTime.Now.ToFileTimeUtc();
            var up = new KeyEvent(when, when, KeyEventActions.Up, (Keycode)keyCode, 0);
            conn.SendKeyEvent(up);
            up.Dispose();
        }
        /// <summary>
        /// Removes deleteItem.Length characters before the cursor and remembers the text for
        /// RecoverLastDelete.
        /// </summary>
        public void DeleteContent(string deleteItem)
        {
            if (!string.IsNullOrEmpty(deleteItem))
            {
                var conn = CurrentInputConnection;
                var length = deleteItem.Length;
                conn.DeleteSurroundingText(length, 0);
                _preDeleteContent = deleteItem;
            }
        }

        /// <summary>
        /// 顶字上屏
        /// </summary>
        /// <param name="pushString"></param>
        /// <param name="assoc"></param>
        public void DingString(string pushString, bool assoc = true)
        {
            // Commits a key's text after first pushing the pending first candidate unless
            // association results are showing. A command is run and recorded, and then its text is
            // committed without the history entry AdjustPairSymbol would add. With AutoDing off
            // the screen is cleared and pushString is not committed.
            if (ConfigManager.Current.AutoDing)
            {
                if (ImeEngine.Current.CurrentIemMode == ImeMode.Leader && (ConfigManager.NumberList.Contains(pushString) && _buffer.Length == 1 && _buffer == "'" || _numberAfterLead))
                {
                    _numberAfterLead = true;
                    _buffer += pushString;
                    DealLeadNumber();
                }
                else
                {
                    var conn = CurrentInputConnection;
                    if (!ImeEngine.Current.AssocSuccess && ImeEngine.Current.CandiList != null && ImeEngine.Current.CandiList.Count > 0)
                    {
                        PushScreen(ImeEngine.Current.CandiList, 0, true, "", false, false, true);
                    }
                    ConfigManager.Logger?.Log("按键顶屏!", null);

                    var pushDefault = true;
                    if (pushString.Contains("$cmd"))
                    {
                        var pr = pushString;
                        bool clean;
                        (pushDefault, _, clean) = ZhiTongCommand.ProcessCommand(this, pushString, ref pushString);

                        //筛选器不应该维护上一次压屏记录
                        if (pr.StartsWith("$cmd({last_0}"))
                        {
                            HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = HistoryInput.Get(0)?.Chinese, Code = "", PushScreen = pushDefault }, true);
                        }
                        else
                        {
                            HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = pr, Code = "" }, true);
                        }
                        pushDefault = false;
                    }
                    AdjustPairSymbol(pushString, conn, pushDefault);

                    if (assoc)
                    {
                        StartAssocWhenPush();
                    }
                }
            }
            else
            {
                ClearScreen();
            }
        }

        /// <summary>
        /// 顶码上屏
        /// </summary>
        /// <param name="rawCode"></param>
        public void DingChar(char rawCode, bool push = false, bool lead = false, bool assoc = true)
        {
            // Like DingString for a single code key: the pending candidate is pushed with leader
            // state kept, then the key either commits as text when push is set or starts a new
            // code that is shown and searched. With AutoDing off the key simply extends the code.
            if (ConfigManager.Current.AutoDing)
            {
                if (ImeEngine.Current.CurrentIemMode == ImeMode.Leader && (ConfigManager.NumberList.Contains(rawCode) && _buffer.Length == 1 && _buffer == "'" || _numberAfterLead))
                {
                    _numberAfterLead = true;
                    _buffer += rawCode;
                    DealLeadNumber();
                }
                else
                {
                    var conn = CurrentInputConnection;
                    if (!ImeEngine.Current.AssocSuccess && ImeEngine.Current.CandiList != null && ImeEngine.Current.CandiList.Count > 0)
                    {
                        _keepLeaderMode = true;
                        PushScreen(ImeEngine.Current.CandiList, 0, true, "", lead, false, true);
                        _keepLeaderMode = false;
                    }
                    ConfigManager.Logger?.Log("按键顶屏!", null);

                    _buffer = rawCode + "";
                    if (push)
                    {
                        AdjustPairSymbol(_buffer, conn);

                        if (assoc)
                        {
                            StartAssocWhenPush();
                        }
                    }
                    else
                    {
                        if (_embedType == 1)
                        {
                            conn.SetComposingText(_buffer, 1);
                        }
                        else if (_embedType == 0)
                        {
                            _floatCandiView?.ShowBuffer(_buffer);
                        }
                        ProcessSearch();
                    }
                }
            }
            else
            {
                AppendInputBuffer(rawCode);
            }
        }

        /// <summary>
        /// Clears current candidates, then starts association unless lead-number mode is on; with
        /// no association result the engine and display are reset.
        /// </summary>
        private void StartAssocWhenPush()
        {
            if (ImeEngine.Current.CandiList?.Count > 0)
            {
                ImeEngine.Current.FullCandiList = null;
                ImeEngine.Current.CandiList.Clear();
                if(_candiView!=null)
                {
                    _candiView?.CleanCandiRegion();
                }
                else
                {
                    CleanFloatCandi();
                }
                
            }
            if (ConfigManager.Current.EnableAssoc && !_numberAfterLead)
            {
                ImeEngine.Current.StartAssoc("");
                if (_candiView != null)
                {
                    if (ImeEngine.Current.AssocSuccess)
                    {
                        _candiView?.ShowCandiList(false);
                    }
                    else
                    {
                        ResetImeEngineState();
                        if (_candiView != null)
                        {
                            _candiView?.CleanCandiRegion();
                        }
                        else
                        {
                            CleanFloatCandi();
                        }
                    }
                }
                else
                {
                    if (ImeEngine.Current.AssocSuccess)
                    {
                        ShowFloatCandi();
                    }
                    else
                    {
                        ResetImeEngineState();
                        CleanFloatCandi();
                    }
                }
            }
        }

        /// <summary>
        /// Commits a symbol or short text. It maps an English symbol back to its Chinese form when
        /// CnUseEnSymbol applies, converts one half-width character to full width, then either
        /// commits a pair around the pending candidate and selection or runs the quick-repeat
        /// symbol logic. Ends by recording history and emptying the buffer.
        /// </summary>
        private void AdjustPairSymbol(string item, IInputConnection ic, bool addHistory = true)
        {
            if (string.IsNullOrEmpty(item))
            {
                return;
            }
            if (ConfigManager.Current.CnUseEnSymbol)
            {
                // Applies on keyboard index 0 or with hardware typing; the first key of EN_CN_MAP
                // whose value equals item replaces it.
                if(_candiView?.KeyboardIndex == 0 || IsHardwareKeyboard)
                {
                    //中文符号后面直接输入英文符号, 英文符号替换成中文符号
                    if (ConfigManager.EN_CN_MAP.ContainsValue(item))
                    {
                        foreach(var key in ConfigManager.EN_CN_MAP.Keys)
                        {
                            if(ConfigManager.EN_CN_MAP[key] == item)
                            {
                                item = key;
                                break;
                            }
                        }
                    }
                }
            }

            if (ConfigManager.Current.EnableQuan && item.Length == 1)
            {
                var index = ConfigManager.BanJiaoList.IndexOf(item, StringComparison.Ordinal);
                if (index >= 0)
                {
                    item = ConfigManager.QuanJiaoList[index].ToString();
                }
            }

            // 成对符号
            var isPairSymbol = false;
            if (_candiView != null)
            {
                isPairSymbol = _candiView.Keyboard.PairSymbol;
            }
            // Pairing commits the opening symbol, the first candidate (only while a code is
            // pending), the selection and the closing symbol together, so "(" over a selected
            // "abc" gives "(abc)" when the map pairs it with ")". Only when nothing was wrapped
            // does a left arrow put the cursor between the halves.
            if (ConfigManager.PAIR_SYMBOL.TryGetValue(item, out var symbol) && isPairSymbol)
            {
                var selectText = ic.GetSelectedText(GetTextFlags.None);
                var composingText = string.Empty;
                if (!string.IsNullOrEmpty(_buffer) && ImeEngine.Current.CandiList != null && ImeEngine.Current.CandiList.Count > 0)
                {
                    composingText = ImeEngine.Current.CandiList[0].Chinese;
                }
                if (CrossInputMode && ConfigManager.Current.CrossInput)
                {
                    CrossInputTools.BroadcastMsg(new CrossInputMessage { Command = CrossInputCommand.InputText, InputContent = item + composingText + selectText + symbol });
                }
                ic.CommitText(item + composingText + selectText + symbol, 1);

                if (string.IsNullOrEmpty(selectText) && string.IsNullOrEmpty(composingText))
                {
                    var when = DateTime.Now.ToFileTimeUtc();
                    var down = new KeyEvent(when, when, KeyEventActions.Down, Keycode.DpadLeft, 0);
                    ic.SendKeyEvent(down);
                    down.Dispose();
                    var up = new KeyEvent(when, when, KeyEventActions.Up, Keycode.DpadLeft, 0);
                    ic.SendKeyEvent(up);
                    up.Dispose();
                }
            }
            else
            {
                // 智能符号 【）｝：，】处理
                int speedPairSymbolIntervalTime = ConfigManager.Current.AdjustSymbolDelay;
                DateTime currentTime = DateTime.Now;
                // Quick repeats of an intelligent symbol C whose English form is E, each within
                // AdjustSymbolDelay ms: the first press gives C, the second deletes it and commits
                // E, the third deletes one character, commits CCC and returns without a history
                // entry. A longer pause restarts through DealPairSymbol, and a different non-pair
                // symbol restarts the list.
                if (ConfigManager.CN_EN_MAP.ContainsKey(item) && ConfigManager.Current.IntelligenceSymbols.Contains(ConfigManager.CN_EN_MAP[item]))
                {
                    if (_prevSymbol.Count == 1 && ConfigManager.CN_EN_MAP.ContainsKey(_prevSymbol[0].Symbol) && ConfigManager.Current.IntelligenceSymbols.Contains(ConfigManager.CN_EN_MAP[_prevSymbol[0].Symbol]) && item == _prevSymbol[0].Symbol
                        && (currentTime - _prevSymbol[0].InputTime).TotalMilliseconds <= speedPairSymbolIntervalTime)
                    {
                        item = ConfigManager.CN_EN_MAP[item];
                        var length = _prevSymbol[0].Symbol.Length;
                        ic.DeleteSurroundingText(length, 0);
                        if (CrossInputMode && ConfigManager.Current.CrossInput)
                        {
                            CrossInputTools.BroadcastMsg(new CrossInputMessage { Command = CrossInputCommand.FixInputText, DeleteLen = 1 });
                        }
                        _prevSymbol.Add(new SymbolInputModel(item, currentTime));
                    }
                    else if (_prevSymbol.Count == 2 && item == _prevSymbol[0].Symbol
                        && (currentTime - _prevSymbol[1].InputTime).TotalMilliseconds <= speedPairSymbolIntervalTime)
                    {
                        if (CrossInputMode && ConfigManager.Current.CrossInput)
                        {
                            CrossInputTools.BroadcastMsg(new CrossInputMessage { Command = CrossInputCommand.FixInputText, DeleteLen = 1, InputContent = item + item + item });
                        }
                        ic.DeleteSurroundingText(1, 0);
                        ic.CommitText(item + item + item, 1);
                        _buffer = string.Empty;
                        _prevSymbol.Add(new SymbolInputModel(item, currentTime));
                        return;
                    }
                    else if (_prevSymbol.Count > 0 && (currentTime - _prevSymbol[_prevSymbol.Count - 1].InputTime).TotalMilliseconds > speedPairSymbolIntervalTime)
                    {
                        item = DealPairSymbol(item);
                        _prevSymbol.Clear();
                        _prevSymbol.Add(new SymbolInputModel(item, currentTime));
                    }
                    else if (_prevSymbol.Count > 0 && item != _prevSymbol[0].Symbol && !ConfigManager.PAIR_SYMBOL.ContainsKey(_prevSymbol[0].Symbol) && !ConfigManager.PAIR_SYMBOL.ContainsValue(_prevSymbol[0].Symbol))
                    {
                        _prevSymbol.Clear();
                        _prevSymbol.Add(new SymbolInputModel(item, currentTime));
                    }
                    else
                    {
                        _prevSymbol.Add(new SymbolInputModel(item, currentTime));
                    }
                }
                else
                {
                    item = DealPairSymbol(item);
                }
                if (CrossInputMode && ConfigManager.Current.CrossInput)
                {
                    CrossInputTools.BroadcastMsg(new CrossInputMessage { Command = CrossInputCommand.InputText, InputContent = item });
                }
                ic.CommitText(item, 1);
            }
            if (addHistory)
            {
                HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = item, Code = "" }, false);
            }
            ResetImeEngineState();
            _buffer = string.Empty;
        }

        /// <summary>
        /// Picks the opening or closing form when AutoPairSymbol is on. For a pair O/C, a first O
        /// is kept and recorded and a second O right after becomes C; the same holds the other way
        /// for C. Digits clear the record and other symbols are appended. With AutoPairSymbol off,
        /// characters in SymbolListWithNum clear the record. The text is returned unchanged apart
        /// from those swaps.
        /// </summary>
        private string DealPairSymbol(string item)
        {
            var autoPairSymbol = false;
            if (_candiView != null)
            {
                autoPairSymbol = _candiView.Keyboard.AutoPairSymbol;
            }
            if (autoPairSymbol)
            {
                if (ConfigManager.PAIR_SYMBOL.TryGetValue(item, out var pairSymbol))
                {
                    if (_prevSymbol.Count == 0)
                    {
                        _prevSymbol.Add(new SymbolInputModel(item, DateTime.Now));
                    }
                    else if (_prevSymbol.Count > 0 && _prevSymbol[0].Symbol == item)
                    {
                        item = pairSymbol;
                        _prevSymbol.Clear();
                    }
                    else if (_prevSymbol.Count > 0 && _prevSymbol[0].Symbol == pairSymbol)
                    {
                        _prevSymbol.Clear();
                        _prevSymbol.Add(new SymbolInputModel(item, DateTime.Now));
                    }
                    else if (_prevSymbol.Count >= 1)
                    {
                        _prevSymbol.Clear();
                        _prevSymbol.Add(new SymbolInputModel(item, DateTime.Now));
                    }
                }
                else if (ConfigManager.PAIR_SYMBOL.ContainsValue(item))
                {
                    foreach (var key in ConfigManager.PAIR_SYMBOL.Keys)
                    {
                        if (ConfigManager.PAIR_SYMBOL[key] == item)
                        {
                            if (_prevSymbol.Count == 0)
                            {
                                _prevSymbol.Add(new SymbolInputModel(item, DateTime.Now));
                            }
                            else if (_prevSymbol.Count > 0 && _prevSymbol[0].Symbol == item)
                            {
                                item = key;
                                _prevSymbol.Clear();
                            }
                            else if (_prevSymbol.Count > 0 && _prevSymbol[0].Symbol == key)
                            {
                                _prevSymbol.Clear();
                                _prevSymbol.Add(new SymbolInputModel(item, DateTime.Now));
                            }
                            else if (_prevSymbol.Count > 1)
                            {
                                _prevSymbol.Clear();
                                _prevSymbol.Add(new SymbolInputModel(item, DateTime.Now));
                            }
                            break;
                        }
                    }
                }
                else if (ConfigManager.NumberList.Contains(item))
                {
                    _prevSymbol.Clear();
                }
                else
                {
                    _prevSymbol.Add(new SymbolInputModel(item, DateTime.Now));
                }
            }
            else
            {
                if (ConfigManager.SymbolListWithNum.Contains(item))
                {
                    _prevSymbol.Clear();
                }
            }
            return item;
        }
        /// <summary>
        /// Re-reads the embed mode and reloads the keyboard, float, particle and backlight views;
        /// keep passes -1 and false to ToggleKeyBoard, otherwise index 0 with its default second
        /// argument.
        /// </summary>
        public void ReloadKeyboard(bool keep = false)
        {
            _embedType = ConfigManager.Current.EmbedMode;
            if (keep)
                _candiView?.ToggleKeyBoard(-1, false);
            else
                _candiView?.ToggleKeyBoard(0);
            _floatCandiView?.ReloadFloatView();
            _particleView?.ReloadView();
            _backlightView?.ReloadView();
        }

        /// <summary>
        /// 词组重复
        /// </summary>
        public void RepeatPush()
        {
            // Repeats the most recent push; an empty history repeats an empty string. A command is
            // run and recorded, and then committed without a further history entry.
            var pushString = HistoryInput.Length > 0 ? HistoryInput.Get(0).Chinese : "";
            bool clean;
            var pushDefault = true;
            if (pushString.Contains("$cmd"))
            {
                var pr = pushString;
                (pushDefault, _, clean) = ZhiTongCommand.ProcessCommand(this, pushString, ref pushString);

                //筛选器不应该维护上一次压屏记录
                if (pr.StartsWith("$cmd({last_0}"))
                {
                    HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = HistoryInput.Get(0)?.Chinese, Code = "", PushScreen = pushDefault }, true, false);
                }
                else
                {
                    HistoryInput.Add(new HistoryInputModel { Operation = UserOperation.PUSH_WORD, Chinese = pr, Code = "" }, true, false);
                }
                pushDefault = false;
            }
            PushString(pushString, pushDefault);
        }

        /// <summary>
        /// 删除最后一次压屏
        /// </summary>
        public void DeleteLastPush()
        {
            // Deletes as many characters as the last push held; nothing happens with empty
            // history.
            var item = HistoryInput.Get(0);
            if (item != null)
            {
                DeleteContent(item.Chinese);
            }
        }

        /// <summary>
        /// 附加并查找
        /// </summary>
        public void AppendOmniQuery()
        {
            // Appends a backtick to the code and searches again.
            _buffer += "`";
            ProcessSearch();
        }

        /// <summary>
        /// 改变键盘高度
        /// </summary>
        /// <param name="height"></param>
        public void ResizeKeyboard(int height)
        {
            // Portrait docked view: its layout height changes. Landscape panel: the window
            // attributes' height is updated through the window manager. An unchanged height is
            // left alone, and Java exceptions are logged.
            try
            {
                if (_inputView != null && !IsLandscape)
                {
                    var layoutParams = _inputView.LayoutParameters;
                    if (layoutParams != null && layoutParams.Height != height)
                    {
                        layoutParams.Height = height;
                        _inputView.LayoutParameters = layoutParams;
                    }
                }
                else if (_added && ConfigManager.Current.LandspaceFloat && _inputView != null)
                {
                    var lp = Window.Window.Attributes;
                    if (lp != null && lp.Height != height)
                    {
                        lp.Height = height;
                        Window.Window.WindowManager?.UpdateViewLayout(_inputView, lp);
                    }
                }
            }
            catch (Java.Lang.Exception lex)
            {
                ConfigManager.Logger?.Log("修改键盘高度异常!", lex);
            }
        }
        /// <summary>
        /// Only the landscape panel moves; the new position is stored in config so
        /// CreateLandFloatView reuses it.
        /// </summary>
        public void MoveKeyboard(float x, float y)
        {
            if (!ConfigManager.Current.LandspaceFloat)
            {
                return;
            }
            if (IsLandscape && _added && _inputView != null)
            {
                try
                {
                    var lp = Window.Window.Attributes;
                    lp.X = (int)x;
                    lp.Y = (int)y;
                    ConfigManager.Current.LandscapeX = lp.X;
                    ConfigManager.Current.LandscapeY = lp.Y;
                    Window?.Window?.WindowManager?.UpdateViewLayout(_inputView, lp);
                }
                catch (Java.Lang.Exception lex)
                {
                    ConfigManager.Logger?.Log("移动键盘异常!", lex);
                }
            }
        }

        /// <summary>
        /// Thin wrapper over ShowClipView.
        /// </summary>
        public void ShowClipboard(List<ClipItem> list)
        {
            ShowClipView(list);
        }

        /// <summary>
        /// Undoes a correction by swapping roles: the replacement is deleted and the original
        /// committed, and the stored pair is swapped so a second call would redo it. Origin "ab"
        /// replaced by "AB": Recover("AB", "ab") deletes 2 characters and commits "ab".
        /// </summary>
        public void Recover(string replaceItem, string originItem)
        {
            ConfigManager.Current.OriginItem = replaceItem;
            ConfigManager.Current.ReplaceItem = originItem;
            FixPushScreen(replaceItem, originItem);
        }

        /// <summary>
        /// Moves to the next page; if the engine reports no next page or the page comes back empty,
        /// the number is stepped back and that page fetched again. No pending text means no paging.
        /// </summary>
        public void NextPagce()
        {
            if (string.IsNullOrEmpty(ImeEngine.Current.CurrentText))
            {
                return;
            }
            ImeEngine.Current.CurrentPage++;
            ConfigManager.Logger?.Log("VK_OEM_PLUS, currentPage=" + ImeEngine.Current.CurrentPage, null);
            ImeEngine.Current.GetCandiList();
            if (!ImeEngine.Current.HasNextPage || ImeEngine.Current.CandiList?.Count == 0)
            {
                ImeEngine.Current.CurrentPage--;
                ImeEngine.Current.GetCandiList();
            }
            if (_candiView != null)
            {
                _candiView?.ShowCandiList(false);
            }
            else
            {
                ShowFloatCandi();
            }
        }
        /// <summary>
        /// Page 0 is the floor; an empty previous page reverts to the page it came from.
        /// </summary>
        public void PrevPage()
        {
            if (string.IsNullOrEmpty(ImeEngine.Current.CurrentText))
            {
                return;
            }
            ImeEngine.Current.CurrentPage--;
            if (ImeEngine.Current.CurrentPage < 0)
            {
                ImeEngine.Current.CurrentPage = 0;
                return;
            }
            ConfigManager.Logger?.Log("VK_OEM_MINUS, currentPage=" + ImeEngine.Current.CurrentPage, null);
            ImeEngine.Current.GetCandiList();
            if (ImeEngine.Current.CandiList != null && ImeEngine.Current.CandiList.Count == 0)
            {
                ImeEngine.Current.CurrentPage++;
                ImeEngine.Current.GetCandiList();
            }
            if (_candiView != null)
            {
                _candiView?.ShowCandiList(false);
            }
            else
            {
                ShowFloatCandi();
            }
        }

        /// <summary>
        /// Lowercased "package#fieldId" of the current editor.
        /// </summary>
        public string GetPackageDebugInfo()
        {
            return _packageDebugInfo;
        }

        /// <summary>
        /// 全部删除
        /// </summary>
        public void CleanScreen()
        {
            // Drops the pending code with an empty commit and resets the engine and display.
            var conn = CurrentInputConnection;
            _buffer = string.Empty;
            conn.CommitText("", 1);
            ResetImeEngineState();
            if (_candiView != null)
            {
                _candiView?.CleanCandiRegion();
            }
            else
            {
                CleanFloatCandi();
            }
        }

        /// <summary>
        /// 删除单个码或者字符
        /// </summary>
        public void DeleteOneChar()
        {
            // With candidates shown, the pending code is dropped. Otherwise one grapheme before
            // the cursor is removed and pushed onto _deleteChars: for plain "ab" the element "a"
            // has length 1, so "b" is recorded and a Del key pair removes it; an emoji of two
            // units is recorded whole and removed directly.
            var conn = CurrentInputConnection;
            if (ImeEngine.Current.CandiList != null && ImeEngine.Current.CandiList.Count > 0)
            {
                _buffer = string.Empty;
                ImeEngine.Current.CandiList.Clear();
                conn.CommitText("", 1);
                ResetImeEngineState();
                if (_candiView != null)
                {
                    _candiView?.CleanCandiRegion();
                }
                else
                {
                    CleanFloatCandi();
                }
            }
            else
            {
                if (conn == null) return;
                var text = conn.GetTextBeforeCursor(2, GetTextFlags.None);
                if (!string.IsNullOrEmpty(text) && text.Length >= 1)
                {
                    var textElements = StringInfo.GetTextElementEnumerator(text!);
                    for (int i = 0; textElements.MoveNext() && i == 0; i++)
                    {
                        var gph = textElements.Current.ToString();
                        if (gph.Length > 1)
                        {
                            _deleteChars.Push(gph);
                            conn.DeleteSurroundingText(gph.Length, 0);
                        }
                        else
                        {
                            _deleteChars.Push(text.Length == 1 ? text : text[1].ToString());
                            var when = DateTime.Now.ToFileTimeUtc();
                            var down = new KeyEvent(when, when, KeyEventActions.Down, Keycode.Del, 0);
                            conn.SendKeyEvent(down);
                            down.Dispose();
                            var up = new KeyEvent(when, when, KeyEventActions.Up, Keycode.Del, 0);
                            conn.SendKeyEvent(up);
                            up.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 恢复单个码或者字符
        /// </summary>
        public void RecoverOneChar()
        {
            // Restores the most recently deleted grapheme at the cursor.
            if (_deleteChars.Count > 0)
            {
                var conn = CurrentInputConnection;
                var deletedChar = _deleteChars.Pop();
                conn.CommitText(deletedChar, 1);
            }
        }

        /// <summary>
        /// 清除单个码或者字符删除的历史记录
        /// </summary>
        public void ClearDeleteList()
        {
            _deleteChars.Clear();
        }

        /// <summary>
        /// 删除所有
        /// </summary>
        public void DeleteAll()
        {
            // Ends composing, moves the cursor to the end of the extracted text and removes that
            // many characters before it, keeping them for RecoverLastDelete. Empty text closes the
            // floating web view instead.
            ClearScreen();
            var conn = CurrentInputConnection;
            var content = conn.GetExtractedText(new ExtractedTextRequest(), GetTextFlags.None)?.Text?.ToString();
            if (!string.IsNullOrEmpty(content))
            {
                conn.SetSelection(content.Length, content.Length);
                conn.DeleteSurroundingText(content.Length, 0);
                _preDeleteContent = content;
            }
            else
            {
                _floatWebView?.Dismiss();
            }
        }

        /// <summary>
        /// 删除一行
        /// </summary>
        public void DeleteLine()
        {
            // Removes the line around the cursor: text after is cut at the first newline and text
            // before at the last one, with "\r\n" read as one newline. "ab\ncd|ef\ngh" deletes
            // "cd" and "ef", leaving "ab\n|\ngh". An empty line closes the web view.
            ClearScreen();
            var conn = CurrentInputConnection;

            var textAfter = conn.GetTextAfterCursor(MAX_LENGTH, GetTextFlags.None);
            var textBefore = conn.GetTextBeforeCursor(MAX_LENGTH, GetTextFlags.None);

            if (textAfter.Contains("\n") || textAfter.Contains("\r\n"))
            {
                textAfter = textAfter.Replace("\r\n", "\n").Split('\n')[0];
            }

            if (textBefore.Contains("\n") || textBefore.Contains("\r\n"))
            {
                var lines = textBefore.Replace("\r\n", "\n").Split('\n');
                textBefore = lines[^1];
            }
            conn.DeleteSurroundingText(textBefore.Length, textAfter.Length);
            _preDeleteContent = textBefore + textAfter;
            if (string.IsNullOrEmpty(_preDeleteContent))
            {
                _floatWebView?.Dismiss();
            }
        }

        /// <summary>
        /// 恢复删除的内容
        /// </summary>
        public void RecoverLastDelete()
        {
            // Ends composing without committing and re-commits the last deleted text once.
            ClearScreen(false);
            if (!string.IsNullOrEmpty(_preDeleteContent))
            {
                var conn = CurrentInputConnection;
                conn.CommitText(_preDeleteContent, 1);
                _preDeleteContent = string.Empty;
            }
        }
        #endregion

        #region 锁盘,嵌入切换，候选栏切换，窗口管理

        /// <summary>
        /// Inflates the keyboard layout only when no view exists, caches its keyboard, particle and
        /// backlight children and initializes the keyboard with the current index before any key
        /// event can reach it; then shows the main keyboard with a reload.
        /// </summary>
        private void InflatInputView()
        {
            if (_inputView == null)
            {
                _inputView = LayoutInflater?.Inflate(Resource.Layout.keyboard_view, null);
                _candiView = _inputView?.FindViewById<KeyBoardCustomView>(Resource.Id.keyboard);
                _particleView = _inputView?.FindViewById<ParticleEffectView>(Resource.Id.particleBridge);
                _backlightView = _inputView?.FindViewById<BacklightView>(Resource.Id.backlightView);
                //确保按键事件发生时，键盘已经初始化
                _candiView?.InitKeyboard(_keyboardIndex);
            }
            //使用主键盘(布局默认为主键盘)
            ShowView(ShowViewType.MainKeyboard, true);
        }
        /// <summary>
        /// Switches between the main keyboard and the sublayout inside the same view. The main
        /// keyboard with reload draws the keyboard when no candidates exist and the candidate list
        /// otherwise, for soft typing only. The sublayout is sized and its children are cached for
        /// the menu builders.
        /// </summary>
        public void ShowView(ShowViewType keyboardType, bool reloadKeyboard = true, int keyboxIndex = 0)
        {
            if (_inputView == null)
            {
                return;
            }
            _sublayout = _inputView.FindViewById(Resource.Id.subLayout);
            switch (keyboardType)
            {
                case ShowViewType.MainKeyboard:
                    _candiView.Visibility = ViewStates.Visible;
                    _sublayout.Visibility = ViewStates.Gone;
                    if (reloadKeyboard && !IsHardwareKeyboard)
                    {
                        if (ImeEngine.Current.CandiList == null || !ImeEngine.Current.CandiList.Any())
                        {
                            _candiView?.ToggleKeyBoard(keyboxIndex, false);
                        }
                        else
                        {
                            _candiView?.ShowCandiList(false);
                        }
                    }
                    break;

                case ShowViewType.Sublayout:
                    _sublayout.Visibility = ViewStates.Visible;
                    _candiView.Visibility = ViewStates.Gone;
                    var sublayoutParams = _sublayout.LayoutParameters;
                    // The sublayout takes the first keyboard's size, not the size of the keyboard
                    // currently selected.
                    sublayoutParams.Height = (int)KeyboardLoader.Keyboards[0].Height;
                    sublayoutParams.Width = (int)KeyboardLoader.Keyboards[0].Width;
                    hostView = _sublayout.FindViewById<LinearLayout>(Resource.Id.hostView);
                    tabView = _sublayout.FindViewById<RecyclerView>(Resource.Id.tabView);
                    menuView = _sublayout.FindViewById<LinearLayout>(Resource.Id.menuView);
                    detailView = hostView.FindViewById<RecyclerView>(Resource.Id.detailView);
                    break;
            }
        }
        /// <summary>
        /// Empties and hides the tab list and removes all menu buttons.
        /// </summary>
        private void ResetTabViewState()
        {
            tabView?.RemoveAllViews();
            tabView.Visibility = ViewStates.Gone;
            tabView.SetAdapter(null);
            menuView.RemoveAllViews();
        }

        /// <summary>
        /// AllCandiButton holds four space-separated labels: return, previous, next and off.
        /// SubBtnPos 0 puts return and off before the paging buttons with left gravity, 1 after
        /// them with right gravity.
        /// </summary>
        private void AddAllCandiMenus(RecyclerView.LayoutManager layoutManager, CustomAdapater<BaseItem> adapter)
        {
            var keyboard = KeyboardLoader.Keyboards[0];
            //返回
            var returnBtn = new CustomButtonView(this, SubLayoutType.AllCandi)
            {
                Text = keyboard.AllCandiButton.Split(' ')[0],
            };
            returnBtn.Click += (object sender, EventArgs eventArgs) =>
            {
                DisposeSubLayout();
                ReturnToMainKeyboard();
            };
            //上一页
            var lastBtn = new CustomButtonView(this, SubLayoutType.AllCandi)
            {
                Text = keyboard.AllCandiButton.Split(' ')[1],
            };

            // Previous scrolls back by the visible rows plus ItemCount: first visible 40, 20
            // children and ItemCount 5 go to 15; a target at or below 0 goes to the top.
            lastBtn.Click += (object sender, EventArgs eventArgs) =>
            {
                var firstIndex = ((LinearLayoutManager)layoutManager).FindFirstCompletelyVisibleItemPosition();
                if (firstIndex < 0)
                {
                    return;
                }
                var childCount = layoutManager.ChildCount;
                var itemCount = layoutManager.ItemCount;
                if (firstIndex - childCount - ConfigManager.Current.ItemCount > 0)
                {
                    detailView.SmoothScrollToPosition(firstIndex - childCount - ConfigManager.Current.ItemCount);
                }
                else
                {
                    detailView.SmoothScrollToPosition(0);
                }
            };
            //下一页
            var nextBtn = new CustomButtonView(this, SubLayoutType.AllCandi)
            {
                Text = keyboard.AllCandiButton.Split(' ')[2],
            };
            // Next scrolls forward: last visible 19, 20 children and ItemCount 5 go to 34 of 100
            // items; a target past the end goes to the last item.
            nextBtn.Click += (object sender, EventArgs eventArgs) =>
            {
                var lastIndex = ((LinearLayoutManager)layoutManager).FindLastCompletelyVisibleItemPosition();
                if (lastIndex < 0)
                {
                    return;
                }
                var childCount = layoutManager.ChildCount;
                var itemCount = layoutManager.ItemCount;
                if (lastIndex + childCount - ConfigManager.Current.ItemCount < itemCount)
                {
                    detailView.SmoothScrollToPosition(lastIndex + childCount - ConfigManager.Current.ItemCount);
                }
                else
                {
                    detailView.SmoothScrollToPosition(itemCount - 1);
                }
            };
            var offBtn = new CustomButtonView(this, SubLayoutType.AllCandi)
            {
                Text = keyboard.AllCandiButton.Split(' ')[3],
            };
            // Off discards the pending input, resets the keyboard and the composing text, then
            // returns to the main keyboard.
            offBtn.Click += (object sender, EventArgs eventArgs) =>
            {
                ResetImeEngineState();
                _candiView?.ResetToDefaultState();
                if (_candiView != null)
                {
                    _candiView?.CleanCandiRegion();
                }
                else
                {
                    CleanFloatCandi();
                }
                DisposeSubLayout(true);
                ReturnToMainKeyboard();
            };

            if (ConfigManager.Current.SubBtnPos == 0)
            {
                menuView?.AddView(returnBtn);
                menuView?.AddView(offBtn);
                menuView?.SetGravity(GravityFlags.Left);
            }
            menuView?.AddView(lastBtn);
            menuView?.AddView(nextBtn);
            if (ConfigManager.Current.SubBtnPos == 1)
            {
                menuView?.AddView(returnBtn);
                menuView?.AddView(offBtn);
                menuView?.SetGravity(GravityFlags.Right);
            }
        }

        /// <summary>
        /// Clears existing decorations and adds the one for type, each created on first use and
        /// reused; TabMenu gets none.
        /// </summary>
        private void AddItemDecoration(SubLayoutType type)
        {
            for (var i = 0; i < detailView.ItemDecorationCount; i++)
            {
                detailView.RemoveItemDecorationAt(i);
            }
            CustomDecoration decoration = null;
            if (type == SubLayoutType.Clip)
            {
                _clipDecoration ??= new CustomDecoration(SubLayoutType.Clip);
                decoration = _clipDecoration;
            }
            else if (type == SubLayoutType.Symbol)
            {
                _symbolDecoration ??= new CustomDecoration(SubLayoutType.Symbol);
                decoration = _symbolDecoration;
            }
            else if (type == SubLayoutType.AllCandi)
            {
                _allCandiDecoration ??= new CustomDecoration(SubLayoutType.AllCandi);
                decoration = _allCandiDecoration;
            }
            else if (type == SubLayoutType.SpiltClip)
            {
                _spiltClipDecoration ??= new CustomDecoration(SubLayoutType.SpiltClip);
                decoration = _spiltClipDecoration;
            }
            if (decoration != null)
            {
                detailView.AddItemDecoration(decoration);
            }
        }

        /// <summary>
        /// 设置子容器大小
        /// </summary>
        private void SetDeatilAndMenuHeight(RecyclerView tabView, SubLayoutType type)
        {
            // Lays out the sublayout from the first keyboard's size: the host width is keyboard
            // width minus paddings and xOffset (1080 − 10 − 0 − 10 = 1060), its height the
            // keyboard height minus the measured menu height and bottom paddings. A tab view
            // shifts the host right and narrows it by its width plus SymbolXOffset2, and the menu
            // goes below the host.
            var keyboard = KeyboardLoader.Keyboards[0];
            // Unspecified specs let the menu and tab views report their natural size.
            var measureWidth = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            var measureHeight = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            menuView?.Measure(measureWidth, measureHeight);

            var xOffset = type switch
            {
                SubLayoutType.AllCandi => keyboard.AllCandiXOffset,
                SubLayoutType.Clip => keyboard.ClipXOffset,
                SubLayoutType.Symbol => keyboard.SymbolXOffset,
                SubLayoutType.TabMenu => keyboard.TabXOffset,
                _ => 0
            };
            var yOffset = type switch
            {
                SubLayoutType.AllCandi => keyboard.AllCandiYOffset,
                SubLayoutType.Clip => keyboard.ClipYOffset,
                SubLayoutType.Symbol => keyboard.SymbolYOffset,
                SubLayoutType.SpiltClip => keyboard.ClipSpiltYOffset,
                SubLayoutType.TabMenu => keyboard.TabYOffset,
                _ => 0
            };

            var hostViewLayoutParams = (ViewGroup.MarginLayoutParams)hostView.LayoutParameters;
            hostViewLayoutParams.TopMargin = (int)yOffset;
            hostViewLayoutParams.Width = (int)(keyboard.Width - ConfigManager.Current.PaddingLeft - xOffset - ConfigManager.Current.PaddingRight);
            hostViewLayoutParams.LeftMargin = (int)(ConfigManager.Current.PaddingLeft + xOffset);
            hostViewLayoutParams.RightMargin = (int)ConfigManager.Current.PaddingRight;
            hostViewLayoutParams.Height = (int)(keyboard.Height - menuView.MeasuredHeight - keyboard.SubPaddingBottom - ConfigManager.Current.PaddingBottom);

            var detailViewLayoutParams = (LinearLayout.LayoutParams)detailView.LayoutParameters;
            detailViewLayoutParams.SetMargins(keyboard.SubContentPaddingLeft, (int)yOffset + keyboard.SubContentPaddingTop, keyboard.SubContentPaddingRight, keyboard.SubContentPaddingBottom);
            detailView.LayoutParameters = detailViewLayoutParams;

            if (tabView != null)
            {
                var tabViewLayoutParams = (ViewGroup.MarginLayoutParams)tabView.LayoutParameters;
                tabViewLayoutParams.TopMargin = (int)yOffset;
                tabViewLayoutParams.LeftMargin = (int)(ConfigManager.Current.PaddingLeft + xOffset);
                tabViewLayoutParams.BottomMargin = hostViewLayoutParams.BottomMargin;
                tabViewLayoutParams.Height = hostViewLayoutParams.Height;
                tabView.Measure(measureWidth, measureHeight);
                hostViewLayoutParams.LeftMargin += tabView.MeasuredWidth + keyboard.SymbolXOffset2;
                hostViewLayoutParams.Width -= tabView.MeasuredWidth + keyboard.SymbolXOffset2;
            }

            var menuViewLayoutParams = (ViewGroup.MarginLayoutParams)menuView.LayoutParameters;
            menuViewLayoutParams.TopMargin = (int)(yOffset + hostViewLayoutParams.Height + keyboard.SubContentPaddingBottom + keyboard.SubPaddingTop);
            menuViewLayoutParams.Height = menuView.MeasuredHeight;
            menuViewLayoutParams.Width = (int)(keyboard.Width - ConfigManager.Current.PaddingLeft - xOffset - ConfigManager.Current.PaddingRight);
            if (ConfigManager.Current.SubBtnPos == 0)
            {
                menuViewLayoutParams.RightMargin = (int)ConfigManager.Current.PaddingRight;
                menuViewLayoutParams.LeftMargin = (int)(ConfigManager.Current.PaddingLeft + xOffset + keyboard.SubPaddingLeft);
            }
            else if (ConfigManager.Current.SubBtnPos == 1)
            {
                menuViewLayoutParams.LeftMargin = (int)(ConfigManager.Current.PaddingLeft + xOffset);
                menuViewLayoutParams.RightMargin = (int)(ConfigManager.Current.PaddingRight + keyboard.SubPaddingRight);
            }

            // Removing before adding leaves exactly one touch handler on the list.
            if (ConfigManager.Current.FixScroll && detailView != null)
            {
                detailView.Touch -= DetailViewOnTouch;
                detailView.Touch += DetailViewOnTouch;
            }
        }

        /// <summary>
        /// Splits the clip text into graphemes shown in a grid with ItemCount columns. Taps toggle
        /// a cell, a long press starts a drag selection, and every change recomposes the selected
        /// cells as composing text.
        /// </summary>
        public void ShowSplitClipView(ClipItem item)
        {
            ShowView(ShowViewType.Sublayout, true);
            _layoutType = SubLayoutType.SpiltClip;
            DrawMainBackground(_sublayout);
            ResetTabViewState();
            var values = new List<ClipSpiltItem>();
            var textElements = StringInfo.GetTextElementEnumerator(item.Content);
            int index = 0;
            while (textElements.MoveNext())
            {
                var gph = textElements.Current.ToString();
                values.Add(new ClipSpiltItem { Value = gph, Position = index });
                index++;
            }
            var adapter = new CustomAdapater<ClipSpiltItem>(values, this);

            var layoutManager = new GridLayoutManager(this, ConfigManager.Current.ItemCount);
            AddClipSpiltMenus();
            SetDeatilAndMenuHeight(null, SubLayoutType.AllCandi);
            detailView?.SetLayoutManager(layoutManager);
            detailView?.SetAdapter(adapter);
            AddItemDecoration(SubLayoutType.AllCandi);
            DrawContentBackground();

            _touchListener = new DragSelectTouchListener();
            detailView?.AddOnItemTouchListener(_touchListener);
            adapter.OnLongClick = (view, pos) =>
            {
                _touchListener.SetStartSelectPosition(pos);
            };
            adapter.OnClick = (view, pos) =>
            {
                adapter.ToggleSelection(pos);
                GetSpiltContent(item, adapter);
            };
            _touchListener.OnSelectChange = (start, end, isSelected) =>
            {
                adapter.SetSelected(start, end, isSelected);
                GetSpiltContent(item, adapter);
            };
        }

        /// <summary>
        /// 2023-07-11 获取剪贴板结果
        /// </summary>
        /// <param name="item"></param>
        /// <param name="adapater"></param>
        private void GetSpiltContent(ClipItem item, CustomAdapater<ClipSpiltItem> adapater)
        {
            // Joins selected graphemes in text order, not selection order: "abc" with cells 2 and
            // 0 selected gives "ac". The result replaces _buffer and the composing text.
            var list = adapater.SelectionList;
            var result = "";
            var textElements = StringInfo.GetTextElementEnumerator(item.Content);
            int index = 0;
            while (textElements.MoveNext())
            {
                var gph = textElements.Current.ToString();
                if (list.Contains(index))
                {
                    result += gph;
                }                
                index++;
            }
            SetComsingText(result);
        }

        /// <summary>
        /// 释放子容器
        /// </summary>
        public void DisposeSubLayout(bool cleanComposing = false)
        {
            // Removes list decorations, adapter and drag listener, detaches the item touch helper
            // and hides the tab list. With cleanComposing, composing text is finished unless text
            // is selected, and the buffer is emptied.
            if (detailView != null)
            {
                for (var i = 0; i < detailView.ItemDecorationCount; i++)
                {
                    detailView.RemoveItemDecorationAt(i);
                }
                detailView?.SetAdapter(null);
                if (_touchListener != null)
                {
                    detailView?.RemoveOnItemTouchListener(_touchListener);
                }
            }
            CurrentItemTouchHelper?.AttachToRecyclerView(null);
            if (tabView != null)
            {
                tabView.Visibility = ViewStates.Gone;
                tabView?.SetAdapter(null);
            }
            if (cleanComposing)
            {
                var conn = CurrentInputConnection;
                var select = conn?.GetSelectedText(GetTextFlags.None);
                if (string.IsNullOrEmpty(select))
                {
                    conn?.SetComposingText(string.Empty, 0);
                    conn?.FinishComposingText();
                }
                _buffer = string.Empty;
            }
        }

        /// <summary>
        /// The first two SymbolBtns labels name exit and back. Exit keeps the composed clip text,
        /// frees the sublayout and returns; back runs the normal backspace on the current buffer.
        /// </summary>
        private void AddClipSpiltMenus()
        {
            var keyboard = KeyboardLoader.Keyboards[0];
            var exitBtn = new CustomButtonView(this, SubLayoutType.Symbol)
            {
                Text = keyboard.SymbolBtns.Split(' ')[0],
            };
            exitBtn.Click += (object sender, EventArgs eventArgs) =>
            {
                CurrentInputConnection.FinishComposingText();
                DisposeSubLayout(true);
                ReturnToMainKeyboard();
            };

            //编辑框联动
            var backBtn = new CustomButtonView(this, SubLayoutType.Symbol)
            {
                Text = keyboard.SymbolBtns.Split(' ')[1],
            };
            backBtn.Click += (object sender, EventArgs eventArgs) =>
            {
                //删除符号，非全部编辑删除,清除编辑框
                DealBack();
            };            

            if (ConfigManager.Current.SubBtnPos == 0)
            {
                menuView?.AddView(exitBtn);
                menuView?.SetGravity(GravityFlags.Left);
            }
            menuView?.AddView(backBtn);
            if (ConfigManager.Current.SubBtnPos == 1)
            {
                menuView?.AddView(exitBtn);
                menuView?.SetGravity(GravityFlags.Right);
            }            
        }

        /// <summary>
        /// With force false, symbol and clip sublayouts stay open unless their auto-return setting
        /// is on. Otherwise the sublayout is freed and the main keyboard shown in English or at
        /// index 0, for soft typing only.
        /// </summary>
        public void ReturnToMainKeyboard(bool force = true)
        {
            if (!force)
            {
                if (_layoutType == SubLayoutType.Symbol && !ConfigManager.Current.SymbolAutoReturnToMain)
                {
                    return;
                }
                if (_layoutType == SubLayoutType.Clip && !ConfigManager.Current.ClipAutoReturnMain)
                {
                    return;
                }
            }
            DisposeSubLayout();            
            _keyboardIndex = _candiView != null && _candiView.IsEngMode ? KeyboardLoader.KeyboardTypes[1] : 0;
            if(!IsHardwareKeyboard || ShowSoftKeyboard)
            {
                ShowView(ShowViewType.MainKeyboard, true, _keyboardIndex);
            }
        }
        #endregion

        #region 本地化硬编码呈现方式
        /// <summary>
        /// Float candidates are shown only when FloatCondi is on or a hardware keyboard is used.
        /// </summary>
        public void ShowFloatCandi(bool forceShow = false)
        {
            if (ConfigManager.Current.FloatCondi || IsHardwareKeyboard)
            {
                _floatCandiView?.ShowCandiList(false,forceShow);
            }
        }

        /// <summary>
        /// In embed mode 0 with engine text pending, the float list is redrawn so the code stays
        /// visible; otherwise the float view is dismissed and cleaned for the current keyboard
        /// mode.
        /// </summary>
        public void CleanFloatCandi()
        {
            if (_floatCandiView != null)
            {
                if (_embedType == 0 && !string.IsNullOrEmpty(ImeEngine.Current.CurrentText))
                {
                    _floatCandiView.ShowCandiList(false,false);
                }
                else
                {
                    _floatCandiView?.Dismiss();
                    _floatCandiView?.Clean(IsHardwareKeyboard, ConfigManager.Current.HardwareFloat);
                }
            }
        }
        #endregion

        #region 切换intstance
        /// <summary>
        /// Without a keyboard view the config's flag answers.
        /// </summary>
        public bool CandiViewIsNightMode()
        {
            if (_candiView == null)
            {
                return ConfigManager.Current.IsNightMode;
            }
            return _candiView.IsNightMode;
        }
        public void ChangeNightMode(bool isNightMode)
        {
            _floatCandiView?.ChangeNightMode(isNightMode);
        }
        #endregion

        #region 代理方法
        /// <summary>
        /// Selects the line around the cursor within MAX_LENGTH characters on each side. The start
        /// is one past the previous newline and the end the next newline or the end of the text:
        /// for "ab\ncd" with the cursor at 4, the selection becomes 3 to 5.
        /// </summary>
        public void SelectLine()
        {
            IInputConnection ic = CurrentInputConnection;
            var surrText = ic.GetSurroundingText(MAX_LENGTH, MAX_LENGTH, 0);
            var allText = surrText.Text;
            var selStart = surrText.SelectionStart;
            var lineStart = 0;
            if (selStart > 0)
            {
                // Math.Min keeps the backward search start inside the returned text.
                var lastLine = allText.LastIndexOf('\n', Math.Min(selStart - 1, allText.Length - 1));
                lineStart = (lastLine >= 0) ? (lastLine + 1) : 0;
            }
            var nextLine = allText.IndexOf('\n', selStart);
            if (nextLine == -1) nextLine = allText.Length;
            ic.SetSelection(lineStart, nextLine);
        }

        public void GoUrl(string url)
        {
            _floatWebView?.GoUrl(url);
        }

        /// <summary>
        /// x,y,上下左右各拓展的百分比
        /// </summary>
        /// <param name="url"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="widthScale"></param>
        /// <param name="heightScale"></param>
        public void GoUrl(string url, int x, int y, float widthScale, float heightScale)
        {
            _floatWebView?.GoUrl(url, x, y, widthScale, heightScale);
        }

        /// <summary>
        /// Closes the web view when it is showing and deletes the current line otherwise; with no
        /// web view nothing happens.
        /// </summary>
        public void HideWebViewOrDeleteLine()
        {
            if (_floatWebView == null || _floatWebView.IsShowing)
            {
                _floatWebView?.Dismiss();
            }
            else
            {
                DeleteLine();
            }
        }

        /// <summary>
        /// Particle effects fire only for letters (EnCharList or A–Z/a–z codes); the backlight and
        /// the web view see every key.
        /// </summary>
        public void RaiseKeyDown(float x, float y, RectF rect, string keyChar, int keyCode)
        {
            if (!string.IsNullOrEmpty(keyChar) && (ConfigManager.EnCharList.Contains(keyChar.ToLower()) || (keyCode >= 'A' && keyCode <= 'Z') || (keyCode >= 'a' && keyCode <= 'z')))
            {
                _particleView?.TriggerKeyDown(x, y, rect);
            } 
            _backlightView?.ShowBacklightAt(rect);
            _floatWebView?.OnKeyDown(keyChar);
        }

        public void RaiseKeyUp(string keyChar)
        {
            _backlightView.HideBacklight();            
            _floatWebView?.OnKeyUp(keyChar);
        }        

        /// <summary>
        /// A path that does not exist runs empty code.
        /// </summary>
        public string ExecuteScript(string path)
        {
            var code = System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : string.Empty;
            return ExecuteCode(code);
        }
        /// <summary>
        /// Any exception while evaluating gives an empty string.
        /// </summary>
        public string ExecuteCode(string code)
        {
            try
            {
                return _jsEngine.Evaluate(code).ToString();
            }
            catch (Exception)
            {

            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Posts each runnable to a handler on the main looper, created together with the executor.
        /// </summary>
        private class MyExecutor : Java.Lang.Object, IExecutor
        {
            private Handler handler = new Handler(Looper.MainLooper);

            public void Execute(Java.Lang.IRunnable r)
            {
                handler.Post(r);
            }
        }

        /// <summary>
        /// Symbol text with the time it was typed, as kept in _prevSymbol.
        /// </summary>
        private class SymbolInputModel
        {
            public SymbolInputModel(string symbol, DateTime inputTime)
            {
                Symbol = symbol;
                InputTime = inputTime;
            }

            public string Symbol { get; set; }

            public DateTime InputTime { get; set; }
        }
    }
}
