// Stand-in for Android.InputMethodServices: the input method service, its window (decor → content → input area) and the field it edits.
using Android.App;
using Android.Content.Res;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.InputMethodServices
{
    public abstract class AbstractInputMethodService : Service
    {
    }

    public class InputMethodService : AbstractInputMethodService
    {
        Dialog _window;
        View _inputView;
        bool _shown;

        public class Insets : Java.Lang.Object
        {
            public int ContentTopInsets { get; set; }
            public int VisibleTopInsets { get; set; }
        }

        /// <summary>The soft input window; its decor view holds the content frame and in it the input area.</summary>
        public Dialog Window
        {
            get
            {
                if (_window == null)
                {
                    _window = new Dialog { Window = new Android.Views.Window(this) };
                    var content = (ViewGroup)_window.Window.DecorView.FindViewById(Android.Resource.Id.Content);
                    var inputFrame = new FrameLayout(this) { Id = Android.Resource.Id.InputArea };
                    content.AddView(inputFrame, new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                }
                return _window;
            }
        }

        public IInputConnection CurrentInputConnection { get; private set; }
        public EditorInfo CurrentInputEditorInfo { get; private set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public bool IsInputViewShown => _shown && _inputView != null;

        /// <summary>Stub-only: the view given to SetInputView (the soft keyboard).</summary>
        public View InputView => _inputView;

        /// <summary>
        /// Stub-only: the device focuses a text field: the service edits it through <paramref name="conn"/> and its
        /// input view counts as shown. The device then calls OnStartInput / OnStartInputView as Android does.
        /// </summary>
        public void AttachInputField(EditorInfo info, IInputConnection conn)
        {
            CurrentInputEditorInfo = info;
            CurrentInputConnection = conn;
            _shown = true;
        }

        public virtual View OnCreateInputView() => null;
        public virtual View OnCreateCandidatesView() => null;

        public virtual void SetInputView(View view)
        {
            var frame = (ViewGroup)Window.Window.DecorView.FindViewById(Android.Resource.Id.InputArea);
            frame.RemoveAllViews();
            _inputView = view;
            if (view != null)
                frame.AddView(view, new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
        }

        public void SetCandidatesViewShown(bool shown) { }
        public void RequestHideSelf(HideSoftInputFlags flags) => _shown = false;

        public virtual void OnInitializeInterface() { }
        public virtual void OnStartInput(EditorInfo attribute, bool restarting) { }
        public virtual void OnStartInputView(EditorInfo info, bool restarting) { }
        public virtual void OnFinishInputView(bool finishingInput) { }
        public virtual void OnFinishInput() { }
        public virtual bool OnEvaluateFullscreenMode() => false;
        public virtual bool OnEvaluateInputViewShown() => true;
        public virtual void OnComputeInsets(Insets outInsets) { }
        public virtual void OnUpdateCursorAnchorInfo(CursorAnchorInfo cursorAnchorInfo) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnConfigureWindow(Android.Views.Window win, bool isFullscreen, bool isCandidatesOnly) { }
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;
    }
}
