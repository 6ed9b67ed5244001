// Stand-in for Android.Views.InputMethods: the input connection to a text field (TextFieldConnection holds the field's text), editor info and the input method manager.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Graphics;
using Android.Runtime;
using Java.Lang;

namespace Android.Views.InputMethods
{
    public enum GetTextFlags { None = 0, WithStyles = 1 }

    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public enum CursorUpdate { Immediate = 1, Monitor = 2 }

    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7, ImeMaskAction = 255 }

    [Flags]
    public enum ImeFlags
    {
        NoPersonalizedLearning = 16777216, NoFullscreen = 33554432, NavigatePrevious = 67108864, NavigateNext = 134217728,
        NoExtractUi = 268435456, NoAccessoryAction = 536870912, NoEnterAction = 1073741824, ForceAscii = int.MinValue,
    }

    public class EditorInfo : Java.Lang.Object
    {
        public Android.Text.InputTypes InputType { get; set; }
        public ImeFlags ImeOptions { get; set; }
        public int FieldId { get; set; }
        public string PackageName { get; set; }
    }

    public class ExtractedTextRequest : Java.Lang.Object { }

    public class ExtractedText : Java.Lang.Object
    {
        public string Text { get; set; }
        public int SelectionStart { get; set; }
        public int SelectionEnd { get; set; }
    }

    public sealed class SurroundingText : Java.Lang.Object
    {
        public SurroundingText(string text, int selectionStart, int selectionEnd, int offset)
        {
            Text = text;
            SelectionStart = selectionStart;
            SelectionEnd = selectionEnd;
            Offset = offset;
        }

        public string Text { get; }
        public int SelectionStart { get; }
        public int SelectionEnd { get; }
        public int Offset { get; }
    }

    public sealed class CursorAnchorInfo : Java.Lang.Object
    {
        public CursorAnchorInfo(float insertionMarkerHorizontal, float insertionMarkerTop, float insertionMarkerBottom, Matrix matrix)
        {
            InsertionMarkerHorizontal = insertionMarkerHorizontal;
            InsertionMarkerTop = insertionMarkerTop;
            InsertionMarkerBottom = insertionMarkerBottom;
            Matrix = matrix;
        }

        public float InsertionMarkerHorizontal { get; }
        public float InsertionMarkerTop { get; }
        public float InsertionMarkerBottom { get; }
        public Matrix Matrix { get; }
    }

    public sealed class InputMethodInfo : Java.Lang.Object
    {
        public InputMethodInfo(string packageName, string className) { Id = packageName + "/" + className; }

        public string Id { get; }
    }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        static readonly List<InputMethodInfo> _enabled = new List<InputMethodInfo>();

        /// <summary>Stub-only: raised when the app asks for the input method picker.</summary>
        public static event Action PickerShown;

        /// <summary>The enabled input methods; the device adds to this list (it is shared by every manager).</summary>
        public IList<InputMethodInfo> EnabledInputMethodList => _enabled;

        public void ShowInputMethodPicker() => PickerShown?.Invoke();
    }

    public interface IInputConnection : IJavaObject
    {
        bool BeginBatchEdit();
        bool EndBatchEdit();
        bool CommitText(string text, int newCursorPosition);
        bool SetComposingText(string text, int newCursorPosition);
        bool FinishComposingText();
        bool DeleteSurroundingText(int beforeLength, int afterLength);
        bool SetSelection(int start, int end);
        string GetTextBeforeCursor(int n, GetTextFlags flags);
        string GetTextAfterCursor(int n, GetTextFlags flags);
        string GetSelectedText(GetTextFlags flags);
        ICharSequence GetTextBeforeCursorFormatted(int n, GetTextFlags flags);
        ICharSequence GetTextAfterCursorFormatted(int n, GetTextFlags flags);
        ICharSequence GetSelectedTextFormatted(GetTextFlags flags);
        SurroundingText GetSurroundingText(int beforeLength, int afterLength, int flags);
        ExtractedText GetExtractedText(ExtractedTextRequest request, GetTextFlags flags);
        bool SendKeyEvent(KeyEvent e);
        bool PerformEditorAction(ImeAction editorAction);
        bool PerformContextMenuAction(int id);
        bool RequestCursorUpdates(int cursorUpdateMode);
    }

    /// <summary>
    /// Stub-only: the text field the device shows, edited through the input connection as Android's
    /// BaseInputConnection edits an Editable (selection, composing region, key events).
    /// </summary>
    public class TextFieldConnection : Java.Lang.Object, IInputConnection
    {
        const int SelectAllId = 16908319, CutId = 16908320, CopyId = 16908321, PasteId = 16908322;
        readonly StringBuilder _text;
        int _batch;

        public TextFieldConnection(string text = "")
        {
            _text = new StringBuilder(text ?? "");
            SelectionStart = SelectionEnd = _text.Length;
        }

        public string Text => _text.ToString();
        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        /// <summary>The composing region, -1 when there is none.</summary>
        public int ComposingStart { get; private set; } = -1;
        public int ComposingEnd { get; private set; } = -1;
        /// <summary>Copy, cut and paste from the context menu go through it.</summary>
        public Android.Content.ClipboardManager Clipboard { get; set; }
        /// <summary>Raised by PerformEditorAction (Done, Search, Go…).</summary>
        public event Action<ImeAction> EditorAction;

        int SelMin => System.Math.Min(SelectionStart, SelectionEnd);
        int SelMax => System.Math.Max(SelectionStart, SelectionEnd);

        public bool BeginBatchEdit() { _batch++; return true; }
        public bool EndBatchEdit() { if (_batch > 0) _batch--; return _batch > 0; }

        public bool CommitText(string text, int newCursorPosition) => ReplaceText(text, newCursorPosition, false);
        public bool SetComposingText(string text, int newCursorPosition) => ReplaceText(text, newCursorPosition, true);

        public bool FinishComposingText()
        {
            ComposingStart = ComposingEnd = -1;
            return true;
        }

        bool ReplaceText(string text, int newCursorPosition, bool composing)
        {
            text ??= "";
            int a, b;
            if (ComposingStart != -1)
            {
                a = System.Math.Min(ComposingStart, ComposingEnd);
                b = System.Math.Max(ComposingStart, ComposingEnd);
            }
            else
            {
                a = SelMin;
                b = SelMax;
            }
            _text.Remove(a, b - a).Insert(a, text);
            if (composing && text.Length > 0)
            {
                ComposingStart = a;
                ComposingEnd = a + text.Length;
            }
            else
                ComposingStart = ComposingEnd = -1;
            var pos = newCursorPosition > 0 ? a + text.Length + newCursorPosition - 1 : a + newCursorPosition;
            SelectionStart = SelectionEnd = System.Math.Clamp(pos, 0, _text.Length);
            return true;
        }

        /// <summary>Removes [start, end) and moves the selection and composing region with the text.</summary>
        void Delete(int start, int end)
        {
            if (end <= start)
                return;
            _text.Remove(start, end - start);
            int Shift(int p) => p <= start ? p : p >= end ? p - (end - start) : start;
            SelectionStart = Shift(SelectionStart);
            SelectionEnd = Shift(SelectionEnd);
            if (ComposingStart != -1)
            {
                ComposingStart = Shift(ComposingStart);
                ComposingEnd = Shift(ComposingEnd);
                if (ComposingStart == ComposingEnd)
                    ComposingStart = ComposingEnd = -1;
            }
        }

        public bool DeleteSurroundingText(int beforeLength, int afterLength)
        {
            int a = SelMin, b = SelMax;
            if (ComposingStart != -1)
            {
                a = System.Math.Min(a, System.Math.Min(ComposingStart, ComposingEnd));
                b = System.Math.Max(b, System.Math.Max(ComposingStart, ComposingEnd));
            }
            int deleted = 0;
            if (beforeLength > 0)
            {
                var start = System.Math.Max(0, a - beforeLength);
                Delete(start, a);
                deleted = a - start;
            }
            if (afterLength > 0)
            {
                b -= deleted;
                Delete(b, (int)System.Math.Min((long)b + afterLength, _text.Length));
            }
            return true;
        }

        public bool SetSelection(int start, int end)
        {
            if (start < 0 || end < 0 || start > _text.Length || end > _text.Length)
                return true;
            SelectionStart = start;
            SelectionEnd = end;
            return true;
        }

        public string GetTextBeforeCursor(int n, GetTextFlags flags)
        {
            var a = SelMin;
            var start = (int)System.Math.Max(0L, (long)a - n);
            return _text.ToString(start, a - start);
        }

        public string GetTextAfterCursor(int n, GetTextFlags flags)
        {
            var b = SelMax;
            var end = (int)System.Math.Min((long)b + n, _text.Length);
            return _text.ToString(b, end - b);
        }

        public string GetSelectedText(GetTextFlags flags) => SelMin == SelMax ? null : _text.ToString(SelMin, SelMax - SelMin);

        /// <summary>
        /// The flags are ignored here, so WithStyles still gives plain text; Android returns the
        /// text with its spans.
        /// </summary>
        public ICharSequence GetTextBeforeCursorFormatted(int n, GetTextFlags flags) => new JavaString(GetTextBeforeCursor(n, flags));
        public ICharSequence GetTextAfterCursorFormatted(int n, GetTextFlags flags) => new JavaString(GetTextAfterCursor(n, flags));
        public ICharSequence GetSelectedTextFormatted(GetTextFlags flags) => GetSelectedText(flags) is string s ? new JavaString(s) : null;

        public SurroundingText GetSurroundingText(int beforeLength, int afterLength, int flags)
        {
            var start = (int)System.Math.Max(0L, (long)SelMin - beforeLength);
            var end = (int)System.Math.Min((long)SelMax + afterLength, _text.Length);
            return new SurroundingText(_text.ToString(start, end - start), SelectionStart - start, SelectionEnd - start, start);
        }

        public ExtractedText GetExtractedText(ExtractedTextRequest request, GetTextFlags flags)
            => new ExtractedText { Text = Text, SelectionStart = SelectionStart, SelectionEnd = SelectionEnd };

        /// <summary>Del deletes before the cursor, ForwardDel after it, D-pad keys move it, Enter and printable keys type.</summary>
        public bool SendKeyEvent(KeyEvent e)
        {
            if (e.Action != KeyEventActions.Down)
                return true;
            switch (e.KeyCode)
            {
                case Keycode.Del:
                    if (SelMin != SelMax)
                        Delete(SelMin, SelMax);
                    else if (SelMin > 0)
                        Delete(SelMin - (SelMin > 1 && char.IsSurrogatePair(_text[SelMin - 2], _text[SelMin - 1]) ? 2 : 1), SelMin);
                    break;
                case Keycode.ForwardDel:
                    if (SelMin != SelMax)
                        Delete(SelMin, SelMax);
                    else if (SelMax < _text.Length)
                        Delete(SelMax, SelMax + (SelMax + 1 < _text.Length && char.IsSurrogatePair(_text[SelMax], _text[SelMax + 1]) ? 2 : 1));
                    break;
                case Keycode.DpadLeft:
                    MoveCursor(SelMin != SelMax ? SelMin : SelMin - 1);
                    break;
                case Keycode.DpadRight:
                    MoveCursor(SelMin != SelMax ? SelMax : SelMax + 1);
                    break;
                case Keycode.DpadUp:
                case Keycode.DpadDown:
                {
                    var text = Text;
                    var lineStart = text.LastIndexOf('\n', System.Math.Max(0, SelMin - 1)) + 1;
                    if (SelMin == 0) lineStart = 0;
                    var column = SelMin - lineStart;
                    if (e.KeyCode == Keycode.DpadUp)
                    {
                        if (lineStart == 0) { MoveCursor(0); break; }
                        var prevStart = lineStart >= 2 ? text.LastIndexOf('\n', lineStart - 2) + 1 : 0;
                        MoveCursor(System.Math.Min(prevStart + column, lineStart - 1));
                    }
                    else
                    {
                        var next = text.IndexOf('\n', SelMin);
                        if (next < 0) { MoveCursor(text.Length); break; }
                        var nextEnd = text.IndexOf('\n', next + 1);
                        MoveCursor(System.Math.Min(next + 1 + column, nextEnd < 0 ? text.Length : nextEnd));
                    }
                    break;
                }
                case Keycode.MoveHome:
                    MoveCursor(SelMin == 0 ? 0 : Text.LastIndexOf('\n', SelMin - 1) + 1);
                    break;
                case Keycode.MoveEnd:
                {
                    var next = Text.IndexOf('\n', SelMax);
                    MoveCursor(next < 0 ? _text.Length : next);
                    break;
                }
                default:
                    var c = e.GetUnicodeChar(e.MetaState);
                    if (c != 0)
                        ReplaceSelection(((char)c).ToString());
                    break;
            }
            return true;
        }

        void MoveCursor(int pos) => SelectionStart = SelectionEnd = System.Math.Clamp(pos, 0, _text.Length);

        void ReplaceSelection(string s)
        {
            int a = SelMin;
            Delete(a, SelMax);
            _text.Insert(a, s);
            if (ComposingStart != -1)
            {
                if (ComposingStart >= a) ComposingStart += s.Length;
                if (ComposingEnd >= a) ComposingEnd += s.Length;
            }
            SelectionStart = SelectionEnd = a + s.Length;
        }

        public bool PerformEditorAction(ImeAction editorAction)
        {
            // Only raises EditorAction and leaves the text alone; Android's BaseInputConnection
            // turns an editor action into an Enter key press.
            EditorAction?.Invoke(editorAction);
            return true;
        }

        public bool PerformContextMenuAction(int id)
        {
            switch (id)
            {
                case SelectAllId:
                    SetSelection(0, _text.Length);
                    break;
                case CopyId:
                case CutId:
                    var selected = GetSelectedText(GetTextFlags.None);
                    if (selected != null && Clipboard != null)
                        Clipboard.Text = selected;
                    if (selected != null && id == CutId)
                        Delete(SelMin, SelMax);
                    break;
                case PasteId:
                    if (!string.IsNullOrEmpty(Clipboard?.Text))
                        ReplaceSelection(Clipboard.Text);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>Stub-only: the cursor updates the input method last asked for (CursorUpdate flags; 0 = none).</summary>
        public int CursorUpdates { get; private set; }

        public bool RequestCursorUpdates(int cursorUpdateMode)
        {
            // Only the mode is stored and no CursorAnchorInfo is ever sent; Android reports cursor
            // positions to the input method when asked.
            CursorUpdates = cursorUpdateMode;
            return true;
        }
    }
}
