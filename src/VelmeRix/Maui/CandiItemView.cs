/*
 * A clickable TextView cell that holds one value of type T and acts on it according to that
 * value's runtime type: clipboard entries, candidate words, symbols or split clipboard fragments.
 * Assigning Value records that a value exists and calls ShowValue each time. Construction builds a
 * candidate font chain from the scheme's font settings, once per instance. Click, touch and
 * long-click handlers are called from outside the view. Taps mostly push text to the InputService
 * and go back to the main keyboard. Long-clicks pin clipboard entries or push text without leaving
 * the current panel.
 */
using Android.Content;
using Android.Widget;
using Android.Graphics;
using Java.IO;
using System.Collections.Immutable;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using IOPath = System.IO.Path;

namespace VelmeRix.Maui;

public partial class CandiItemView<T> : TextView
{
    #region Data
    T _value;
    /// <summary>
    /// Typefaces loaded by GetTypeface, keyed by full file path, so each font file is read from
    /// disk once per view.
    /// </summary>
    private readonly Dictionary<string, Typeface> _typefaces = [];
    /// <summary>
    /// Built by GetCandiTypeface at most once per instance; stays null until then and becomes a
    /// default typeface on any failure.
    /// </summary>
    private Typeface _candiTypeface;
    private Context _context;
    private InputService _inputService;
    /// <summary>
    /// Set true by the Value setter on every assignment, including when the assigned value is null
    /// or default.
    /// </summary>
    public bool IsValueSeted { get; set; } = false;
    public T Value
    {
        get
        {
            return _value;
        }
        set { _value = value; IsValueSeted = true; ShowValue(); }
    }
    #endregion

    public CandiItemView(Context context, InputService service) : base(context)
    {
        _context = context;
        _inputService = service;
        Clickable = true;
        Focusable = true;
        // KeyBoardBlob chooses whether the bold or the regular candidate font heads the chain.
        GetCandiTypeface(ConfigManager.Current.KeyBoardBlob);
    }

    #region Typeface
    /// <summary>
    /// Resolves one font file under BASE_PATH/ActiveSchemeName. Falls back to the default bold or
    /// regular typeface when the name is empty, the file is missing or loading returns null. Only
    /// fonts that loaded are cached.
    /// </summary>
    private Typeface GetTypeface(bool blod)
    {
        string name = blod ? ConfigManager.Current.CandiBlodFont : ConfigManager.Current.CandiFont;

        if (!string.IsNullOrEmpty(name))
        {
            string filePath = IOPath.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, name);
            if (System.IO.File.Exists(filePath))
            {
                if (_typefaces.TryGetValue(filePath, out Typeface value))
                {
                    return value;
                }

                var font = Typeface.CreateFromFile(filePath);
                if (font == null)
                {
                    return blod ? Typeface.DefaultBold : Typeface.Default;
                }

                _typefaces.Add(filePath, font);

                return font;
            }
        }

        return blod ? Typeface.DefaultBold : Typeface.Default;
    }

    private void GetCandiTypeface(bool isBlob)
    {
        try
        {
            // The chain is built only once; later calls leave the existing typeface as it is.
            if (_candiTypeface == null)
            {
                List<string> fonts = new List<string>();
                List<Android.Graphics.Fonts.FontFamily> fontsvalues = new List<Android.Graphics.Fonts.FontFamily>();

                string name = isBlob ? ConfigManager.Current.CandiBlodFont : ConfigManager.Current.CandiFont;
                if (!string.IsNullOrEmpty(name))
                {
                    fonts.Add(name);
                }

                if (!string.IsNullOrEmpty(ConfigManager.Current.FallbackFont))
                {
                    // Fallback names are comma separated and kept in order after the primary font.
                    // For example, CandiFont "a.ttf" with FallbackFont "b.ttf,c.ttf" gives the
                    // order a, b, c.
                    var fallbackFonts = ConfigManager.Current.FallbackFont.Split(',', StringSplitOptions.None);

                    fonts.AddRange(fallbackFonts);
                }

                if (fonts.Count == 0)
                {
                    _candiTypeface = isBlob ? Typeface.DefaultBold : Typeface.Default;
                    return;
                }

                // Names whose file does not exist are skipped without notice. If only a.ttf and
                // c.ttf exist, a becomes the primary family and c its single fallback.
                foreach (var item in fonts)
                {
                    string filePath = IOPath.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, item);
                    if (System.IO.File.Exists(filePath))
                    {
                        var fontFamily = new Android.Graphics.Fonts.FontFamily.Builder(
new Android.Graphics.Fonts.Font.Builder(new Java.IO.File(filePath)).Build()).Build();

                        fontsvalues.Add(fontFamily);
                    }
                }

                if (fontsvalues.Count == 0)
                {
                    _candiTypeface = isBlob ? Typeface.DefaultBold : Typeface.Default;
                    return;
                }

                // The first existing file is the primary family. Each later one is appended as a
                // custom fallback in list order, and the system serif family is tried last for
                // glyphs none of them cover.
                Typeface.CustomFallbackBuilder customBuilder = new(fontsvalues[0]);
                for (int i = 1; i < fontsvalues.Count; i++)
                {
                    var font = fontsvalues[i];
                    _ = customBuilder.AddCustomFallback(font);
                }
#pragma warning disable CA1422
                _candiTypeface = customBuilder.SetSystemFallback("serif").Build();
#pragma warning restore CA1422
            }
        }
        catch (Exception ex)
        {
            // Any failure while reading or building fonts leaves the view on the plain default
            // typeface and logs the error, so construction still completes.
            _candiTypeface = isBlob ? Typeface.DefaultBold : Typeface.Default;
            ConfigManager.Logger?.Log("获取候选字体失败...", ex);
        }
    }
    #endregion

    #region Click
    /// <summary>
    /// Type checks run in order and each matched branch returns, except the split-item branch,
    /// which comes last. Values of any other type do nothing.
    /// </summary>
    public void HandleClick()
    {
        if (Value is ClipItem clip)
        {
            _inputService.PushString(clip.Content, true, true);
            _inputService.ReturnToMainKeyboard();
            return;
        }

        if (Value is BaseItem item)
        {
            // The item is located by index in a snapshot of the engine's full candidate list, so
            // PushScreen receives the whole list together with the chosen position.
            var fullList = ImeEngine.Current.FullCandiList?.ToList();
            var index = fullList?.IndexOf(item);
            // If the item is not in the full list (index -1, or null when the list is null),
            // nothing is pushed, but the main keyboard is still restored.
            if (fullList != null && index >= 0)
            {
                _inputService.PushScreen(fullList, index.Value, true, "", false, false, true);
            }

            // Forced return, unlike the clip and symbol branches, and it happens even when the
            // item was not found.
            _inputService.ReturnToMainKeyboard(force: true);
            return;
        }
        // 符号
        if (Value is SymbolItem symbol)
        {
            _inputService.PushString(symbol.Value, true, true);
            _inputService.ReturnToMainKeyboard();
            return;
        }
        if (Value is ClipSpiltItem spiltItem)
        {
            // Split fragments only toggle selection and recolor. They push nothing and keep the
            // split view open, so several fragments can be chosen.
            spiltItem.IsSelected = !spiltItem.IsSelected;
            ChangeColor(spiltItem.IsSelected);
        }
    }

    public void HandleTouch(MotionEvent argsEvent)
    {
        if (argsEvent != null)
        {
            // Feedback fires for the first finger and for each extra finger going down. Moves, ups
            // and a null event are ignored.
            if ((argsEvent.Action == MotionEventActions.Down) ||
                    (argsEvent.Action == MotionEventActions.PointerDown))
            {
                PerformTouchFeedback();
            }
        }
    }
    #endregion

    #region LongClick
    /// <summary>
    /// Long-click counterpart of HandleClick. No branch returns to the main keyboard, and split
    /// fragments and other types are ignored.
    /// </summary>
    public void HandleLongClick<T2>(CustomAdapater<T2> adapater, int pos)
    {
        // 剪贴板
        if (Value is ClipItem item)
        {
            ClipTools.PinItem(item.Content);
            // Rebinds only the pressed row, so its pinned state shows without refreshing the whole
            // list.
            adapater.NotifyItemChanged(pos);
            return;
        }
        if (Value is BaseItem candidate)
        {
            var fullList = ImeEngine.Current.FullCandiList?.ToList();
            var index = fullList?.IndexOf(candidate);
            if (fullList != null && index >= 0)
            {
                // Same lookup as the click path, but with different PushScreen flags and no
                // keyboard return.
                _inputService.PushScreen(fullList, index.Value, false, "", false, false, false);
            }
            return;
        }
        if (Value is SymbolItem symbolItem)
        {
            _inputService.PushString(symbolItem.Value, true, true);
            return;
        }
    }
    #endregion
}
