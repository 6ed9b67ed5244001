// Stand-in for Android.Views input events: the full Keycode enum (Android's values), KeyEvent with a US key map, MotionEvent.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Views
{
    /// <summary>android.view.KeyEvent KEYCODE_* with their values.</summary>
    public enum Keycode
    {
        Unknown = 0, SoftLeft = 1, SoftRight = 2, Home = 3, Back = 4, Call = 5, Endcall = 6, Num0 = 7, Num1 = 8, Num2 = 9,
        Num3 = 10, Num4 = 11, Num5 = 12, Num6 = 13, Num7 = 14, Num8 = 15, Num9 = 16, Star = 17, Pound = 18, DpadUp = 19,
        DpadDown = 20, DpadLeft = 21, DpadRight = 22, DpadCenter = 23, VolumeUp = 24, VolumeDown = 25, Power = 26, Camera = 27,
        Clear = 28, A = 29, B = 30, C = 31, D = 32, E = 33, F = 34, G = 35, H = 36, I = 37, J = 38, K = 39, L = 40, M = 41,
        N = 42, O = 43, P = 44, Q = 45, R = 46, S = 47, T = 48, U = 49, V = 50, W = 51, X = 52, Y = 53, Z = 54, Comma = 55,
        Period = 56, AltLeft = 57, AltRight = 58, ShiftLeft = 59, ShiftRight = 60, Tab = 61, Space = 62, Sym = 63, Explorer = 64,
        Envelope = 65, Enter = 66, Del = 67, Grave = 68, Minus = 69, Equals = 70, LeftBracket = 71, RightBracket = 72,
        Backslash = 73, Semicolon = 74, Apostrophe = 75, Slash = 76, At = 77, Num = 78, Headsethook = 79, Focus = 80, Plus = 81,
        Menu = 82, Notification = 83, Search = 84, MediaPlayPause = 85, MediaStop = 86, MediaNext = 87, MediaPrevious = 88,
        MediaRewind = 89, MediaFastForward = 90, Mute = 91, PageUp = 92, PageDown = 93, Pictsymbols = 94, SwitchCharset = 95,
        ButtonA = 96, ButtonB = 97, ButtonC = 98, ButtonX = 99, ButtonY = 100, ButtonZ = 101, ButtonL1 = 102, ButtonR1 = 103,
        ButtonL2 = 104, ButtonR2 = 105, ButtonThumbl = 106, ButtonThumbr = 107, ButtonStart = 108, ButtonSelect = 109,
        ButtonMode = 110, Escape = 111, ForwardDel = 112, CtrlLeft = 113, CtrlRight = 114, CapsLock = 115, ScrollLock = 116,
        MetaLeft = 117, MetaRight = 118, Function = 119, Sysrq = 120, Break = 121, MoveHome = 122, MoveEnd = 123, Insert = 124,
        Forward = 125, MediaPlay = 126, MediaPause = 127, MediaClose = 128, MediaEject = 129, MediaRecord = 130, F1 = 131,
        F2 = 132, F3 = 133, F4 = 134, F5 = 135, F6 = 136, F7 = 137, F8 = 138, F9 = 139, F10 = 140, F11 = 141, F12 = 142,
        NumLock = 143, Numpad0 = 144, Numpad1 = 145, Numpad2 = 146, Numpad3 = 147, Numpad4 = 148, Numpad5 = 149, Numpad6 = 150,
        Numpad7 = 151, Numpad8 = 152, Numpad9 = 153, NumpadDivide = 154, NumpadMultiply = 155, NumpadSubtract = 156,
        NumpadAdd = 157, NumpadDot = 158, NumpadComma = 159, NumpadEnter = 160, NumpadEquals = 161, NumpadLeftParen = 162,
        NumpadRightParen = 163, VolumeMute = 164, Info = 165, ChannelUp = 166, ChannelDown = 167, ZoomIn = 168, ZoomOut = 169,
        Tv = 170, Window = 171, Guide = 172, Dvr = 173, Bookmark = 174, Captions = 175, Settings = 176, TvPower = 177,
        TvInput = 178, StbPower = 179, StbInput = 180, AvrPower = 181, AvrInput = 182, ProgRed = 183, ProgGreen = 184,
        ProgYellow = 185, ProgBlue = 186, AppSwitch = 187, Button1 = 188, Button2 = 189, Button3 = 190, Button4 = 191,
        Button5 = 192, Button6 = 193, Button7 = 194, Button8 = 195, Button9 = 196, Button10 = 197, Button11 = 198,
        Button12 = 199, Button13 = 200, Button14 = 201, Button15 = 202, Button16 = 203, LanguageSwitch = 204, MannerMode = 205,
        ThreeDMode = 206, Contacts = 207, Calendar = 208, Music = 209, Calculator = 210, ZenkakuHankaku = 211, Eisu = 212,
        Muhenkan = 213, Henkan = 214, KatakanaHiragana = 215, Yen = 216, Ro = 217, Kana = 218, Assist = 219,
        BrightnessDown = 220, BrightnessUp = 221, MediaAudioTrack = 222, Sleep = 223, Wakeup = 224, Pairing = 225,
        MediaTopMenu = 226, K11 = 227, K12 = 228, LastChannel = 229, TvDataService = 230, VoiceAssist = 231,
        TvRadioService = 232, TvTeletext = 233, TvNumberEntry = 234, TvTerrestrialAnalog = 235, TvTerrestrialDigital = 236,
        TvSatellite = 237, TvSatelliteBs = 238, TvSatelliteCs = 239, TvSatelliteService = 240, TvNetwork = 241,
        TvAntennaCable = 242, TvInputHdmi1 = 243, TvInputHdmi2 = 244, TvInputHdmi3 = 245, TvInputHdmi4 = 246,
        TvInputComposite1 = 247, TvInputComposite2 = 248, TvInputComponent1 = 249, TvInputComponent2 = 250, TvInputVga1 = 251,
        TvAudioDescription = 252, TvAudioDescriptionMixUp = 253, TvAudioDescriptionMixDown = 254, TvZoomMode = 255,
        TvContentsMenu = 256, TvMediaContextMenu = 257, TvTimerProgramming = 258, Help = 259, NavigatePrevious = 260,
        NavigateNext = 261, NavigateIn = 262, NavigateOut = 263, StemPrimary = 264, Stem1 = 265, Stem2 = 266, Stem3 = 267,
        DpadUpLeft = 268, DpadDownLeft = 269, DpadUpRight = 270, DpadDownRight = 271, MediaSkipForward = 272,
        MediaSkipBackward = 273, MediaStepForward = 274, MediaStepBackward = 275, SoftSleep = 276, Cut = 277, Copy = 278,
        Paste = 279, SystemNavigationUp = 280, SystemNavigationDown = 281, SystemNavigationLeft = 282,
        SystemNavigationRight = 283, AllApps = 284, Refresh = 285, ThumbsUp = 286, ThumbsDown = 287, ProfileSwitch = 288,
        VideoApp1 = 289, VideoApp2 = 290, VideoApp3 = 291, VideoApp4 = 292, VideoApp5 = 293, VideoApp6 = 294, VideoApp7 = 295,
        VideoApp8 = 296, FeaturedApp1 = 297, FeaturedApp2 = 298, FeaturedApp3 = 299, FeaturedApp4 = 300, DemoApp1 = 301,
        DemoApp2 = 302, DemoApp3 = 303, DemoApp4 = 304, KeyboardBacklightDown = 305, KeyboardBacklightUp = 306,
        KeyboardBacklightToggle = 307, StylusButtonPrimary = 308, StylusButtonSecondary = 309, StylusButtonTertiary = 310,
        StylusButtonTail = 311, RecentApps = 312, Macro1 = 313, Macro2 = 314, Macro3 = 315, Macro4 = 316
    }

    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0, ShiftOn = 1, AltOn = 2, SymOn = 4, FunctionOn = 8, AltLeftOn = 16, AltRightOn = 32, ShiftLeftOn = 64,
        ShiftRightOn = 128, CtrlOn = 4096, CtrlLeftOn = 8192, CtrlRightOn = 16384, MetaOn = 65536, MetaLeftOn = 131072,
        MetaRightOn = 262144, CapsLockOn = 1048576, NumLockOn = 2097152, ScrollLockOn = 4194304,
        ShiftMask = 193, AltMask = 50, CtrlMask = 28672, MetaMask = 458752,
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) : this(0, 0, action, code, 0) { }

        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat)
            : this(downTime, eventTime, action, code, repeat, MetaKeyStates.None) { }

        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState)
            : this(downTime, eventTime, action, code, repeat, metaState, -1, 0) { }

        /// <summary>A device id of 0 or more is a hardware keyboard; -1 is the virtual keyboard.</summary>
        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState, int deviceId, int scancode)
        {
            DownTime = downTime;
            EventTime = eventTime;
            Action = action;
            KeyCode = code;
            RepeatCount = repeat;
            MetaState = metaState;
            DeviceId = deviceId;
            ScanCode = scancode;
        }

        public long DownTime { get; }
        public long EventTime { get; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        public int RepeatCount { get; }
        public MetaKeyStates MetaState { get; }
        public int DeviceId { get; }
        public int ScanCode { get; }

        public bool IsShiftPressed => (MetaState & MetaKeyStates.ShiftOn) != 0;
        public bool IsCtrlPressed => (MetaState & MetaKeyStates.CtrlOn) != 0;
        public bool IsAltPressed => (MetaState & MetaKeyStates.AltOn) != 0;
        public bool IsCapsLockOn => (MetaState & MetaKeyStates.CapsLockOn) != 0;

        public int UnicodeChar => GetUnicodeChar(MetaState);

        /// <summary>The character of the key on a US layout, 0 for keys that type none (or with Ctrl/Alt held).</summary>
        public int GetUnicodeChar(MetaKeyStates metaState)
        {
            // Meta is not checked here; Android's key maps also give no character while Meta is
            // held.
            if ((metaState & (MetaKeyStates.CtrlOn | MetaKeyStates.AltOn)) != 0)
                return 0;
            var shift = (metaState & MetaKeyStates.ShiftOn) != 0;
            if (KeyCode >= Keycode.A && KeyCode <= Keycode.Z)
            {
                var upper = shift ^ ((metaState & MetaKeyStates.CapsLockOn) != 0);
                return (upper ? 'A' : 'a') + (KeyCode - Keycode.A);
            }
            if (KeyCode >= Keycode.Num0 && KeyCode <= Keycode.Num9)
                return shift ? ")!@#$%^&*("[KeyCode - Keycode.Num0] : '0' + (KeyCode - Keycode.Num0);
            if (KeyCode >= Keycode.Numpad0 && KeyCode <= Keycode.Numpad9)
                return '0' + (KeyCode - Keycode.Numpad0);
            return UsKeys.TryGetValue(KeyCode, out var pair) ? (shift ? pair[1] : pair[0]) : 0;
        }

        static readonly Dictionary<Keycode, string> UsKeys = new Dictionary<Keycode, string>
        {
            { Keycode.Space, "  " }, { Keycode.Enter, "\n\n" }, { Keycode.NumpadEnter, "\n\n" }, { Keycode.Tab, "\t\t" },
            { Keycode.Comma, ",<" }, { Keycode.Period, ".>" }, { Keycode.Grave, "`~" }, { Keycode.Minus, "-_" },
            { Keycode.Equals, "=+" }, { Keycode.LeftBracket, "[{" }, { Keycode.RightBracket, "]}" }, { Keycode.Backslash, "\\|" },
            { Keycode.Semicolon, ";:" }, { Keycode.Apostrophe, "'\"" }, { Keycode.Slash, "/?" }, { Keycode.At, "@@" },
            { Keycode.Plus, "++" }, { Keycode.Star, "**" }, { Keycode.Pound, "##" },
            { Keycode.NumpadDivide, "//" }, { Keycode.NumpadMultiply, "**" }, { Keycode.NumpadSubtract, "--" },
            { Keycode.NumpadAdd, "++" }, { Keycode.NumpadDot, ".." }, { Keycode.NumpadComma, ",," }, { Keycode.NumpadEquals, "==" },
            { Keycode.NumpadLeftParen, "((" }, { Keycode.NumpadRightParen, "))" },
        };
    }

    public enum MotionEventActions
    {
        Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, HoverMove = 7, Scroll = 8,
        HoverEnter = 9, HoverExit = 10, ButtonPress = 11, ButtonRelease = 12, Mask = 255, PointerIndexMask = 65280, PointerIndexShift = 8,
    }

    /// <summary>A one-pointer motion event.</summary>
    public class MotionEvent : Java.Lang.Object
    {
        float _x, _y;

        MotionEvent(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            DownTime = downTime;
            EventTime = eventTime;
            Action = action;
            _x = x;
            _y = y;
            RawX = x;
            RawY = y;
            MetaState = (MetaKeyStates)metaState;
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent(downTime, eventTime, action, x, y, metaState);

        /// <summary>The same event in a child's coordinates.</summary>
        internal MotionEvent OffsetCopy(float dx, float dy) => new MotionEvent(DownTime, EventTime, Action, _x + dx, _y + dy, (int)MetaState) { RawX = RawX, RawY = RawY };

        public long DownTime { get; }
        public long EventTime { get; }
        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public int ActionIndex => ((int)Action & (int)MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift;
        public MetaKeyStates MetaState { get; }
        public int PointerCount => 1;
        public float RawX { get; private set; }
        public float RawY { get; private set; }

        public float GetX() => _x;
        public float GetY() => _y;
        /// <summary>
        /// Any index gives the single pointer here; Android throws IllegalArgumentException for an
        /// index out of range.
        /// </summary>
        public float GetX(int pointerIndex) => _x;
        public float GetY(int pointerIndex) => _y;
        public int GetPointerId(int pointerIndex) => 0;
        public int FindPointerIndex(int pointerId) => pointerId == 0 ? 0 : -1;
    }
}
