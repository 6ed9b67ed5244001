using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using VelmeRix.Maui.Common;
using View = Android.Views.View;

namespace VelmeRix.Maui;

/// <summary>
/// The panels in subLayout: clipboard, all candidates, symbols.
/// </summary>
public partial class InputService
{
    /// <summary>
    /// The clipboard history as a list: a tap pastes, a long press pins, a left swipe deletes and a right
    /// swipe opens the split view (ClipItemHanlder).
    /// </summary>
    public void ShowClipView(List<ClipItem> list)
    {
        ShowView(ShowViewType.Sublayout, true);
        _layoutType = SubLayoutType.Clip;
        DrawMainBackground(_sublayout);
        ResetTabViewState();
        var adapter = new CustomAdapater<ClipItem>(list, this);
        var layoutManager = new LinearLayoutManager(this);
        AddClipMenus();
        SetDeatilAndMenuHeight(null, SubLayoutType.Clip);
        detailView?.SetLayoutManager(layoutManager);
        detailView?.SetAdapter(adapter);
        AddItemDecoration(SubLayoutType.Clip);
        if (KeyboardLoader.Keyboards[0].ClipDrawLine)
        {
            _lineDecoration ??= new DividerItemDecoration(this, DividerItemDecoration.Vertical);
            detailView?.AddItemDecoration(_lineDecoration);
        }
        DrawContentBackground();
        CurrentItemTouchHelper = new ItemTouchHelper(new ClipItemHanlder(this, detailView));
        CurrentItemTouchHelper.AttachToRecyclerView(detailView);
    }

    /// <summary>
    /// Every candidate of the code (ImeEngine.FullCandiList) in a grid; a tap commits one.
    /// </summary>
    public void ShowAllCandiView()
    {
        ShowView(ShowViewType.Sublayout, true);
        _layoutType = SubLayoutType.AllCandi;
        DrawMainBackground(_sublayout);
        ResetTabViewState();
        var adapter = new CustomAdapater<BaseItem>(ImeEngine.Current.FullCandiList?.ToList() ?? [], this);
        var layoutManager = new GridLayoutManager(this, ConfigManager.Current.ItemCount);
        AddAllCandiMenus(layoutManager, adapter);
        SetDeatilAndMenuHeight(null, SubLayoutType.AllCandi);
        detailView?.SetLayoutManager(layoutManager);
        detailView?.SetAdapter(adapter);
        AddItemDecoration(SubLayoutType.AllCandi);
        DrawContentBackground();
    }

    /// <summary>
    /// The symbol panel: the skin's [symbol_tab] names on the left (name=symbols separated by spaces),
    /// the symbols of the checked tab in a grid; a tap types one.
    /// </summary>
    public void ShowSymbolView()
    {
        ShowView(ShowViewType.Sublayout, true);
        _layoutType = SubLayoutType.Symbol;
        DrawMainBackground(_sublayout);
        ResetTabViewState();
        var symbolAdapter = new CustomAdapater<SymbolItem>([], this);
        var tabAdapter = new CustomAdapater<KeyValuePair<string, string>>(KeyboardLoader.Keyboards[0].SymbolTabs?.ToList() ?? [], this)
        {
            OnClick = (view, pos) => CheckSymbolTab(view, symbolAdapter)
        };
        tabView.Visibility = ViewStates.Visible;
        tabView.SetLayoutManager(new LinearLayoutManager(this));
        tabView.SetAdapter(tabAdapter);
        AddClipSpiltMenus();
        SetDeatilAndMenuHeight(tabView, SubLayoutType.Symbol);
        detailView?.SetLayoutManager(new GridLayoutManager(this, ConfigManager.Current.ItemCount));
        detailView?.SetAdapter(symbolAdapter);
        AddItemDecoration(SubLayoutType.Symbol);
        DrawContentBackground();
        _preCheckedTab = null;
        if (tabView.ChildCount > 0)
        {
            CheckSymbolTab(tabView.GetChildAt(0) as CandiItemView<KeyValuePair<string, string>>, symbolAdapter);
        }
    }

    /// <summary>
    /// Marks the tab checked (TabCheckedColor, the previous one back to TabBackColor) and shows its symbols.
    /// </summary>
    private void CheckSymbolTab(CandiItemView<KeyValuePair<string, string>> tab, CustomAdapater<SymbolItem> adapter)
    {
        var keyboard = KeyboardLoader.Keyboards[0];
        var night = CandiViewIsNightMode() ? 1 : 0;
        if (_preCheckedTab != null && keyboard.TabBackColor != null)
        {
            _preCheckedTab.SetBackgroundColor(keyboard.TabBackColor[night]);
        }
        if (keyboard.TabCheckedColor != null)
        {
            tab.SetBackgroundColor(keyboard.TabCheckedColor[night]);
        }
        _preCheckedTab = tab;
        adapter.SetData(tab.Value.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(symbol => new SymbolItem { Value = symbol }).ToList());
    }

    /// <summary>
    /// The clipboard menu: the first clipbtn label returns to the main keyboard.
    /// </summary>
    private void AddClipMenus()
    {
        var returnBtn = new CustomButtonView(this, SubLayoutType.Clip)
        {
            Text = KeyboardLoader.Keyboards[0].ClipBtns.Split(' ')[0],
        };
        returnBtn.Click += (object sender, EventArgs eventArgs) =>
        {
            DisposeSubLayout();
            ReturnToMainKeyboard();
        };
        menuView?.AddView(returnBtn);
        menuView?.SetGravity(ConfigManager.Current.SubBtnPos == 0 ? GravityFlags.Left : GravityFlags.Right);
    }

    /// <summary>
    /// Draws the panel background (the keyboard's back image or colour) on view.
    /// </summary>
    private void DrawMainBackground(View view)
    {
        var keyboard = KeyboardLoader.Keyboards[0];
        var night = CandiViewIsNightMode() ? 1 : 0;
        if (keyboard.BackImage?[night] != null)
        {
            view.Background = new BitmapDrawable(Resources, keyboard.BackImage[night]);
        }
        else if (keyboard.DefaultBackColor != null)
        {
            view.SetBackgroundColor(keyboard.DefaultBackColor[night]);
        }
    }

    /// <summary>
    /// Draws the background of the panel content (detailView) from SubContentBackImage or SubContentBackColor.
    /// </summary>
    private void DrawContentBackground()
    {
        var keyboard = KeyboardLoader.Keyboards[0];
        var night = CandiViewIsNightMode() ? 1 : 0;
        if (keyboard.SubContentBackImage?[night] != null)
        {
            detailView.Background = new BitmapDrawable(Resources, keyboard.SubContentBackImage[night]);
        }
        else if (keyboard.SubContentBackColor != null)
        {
            detailView.SetBackgroundColor(keyboard.SubContentBackColor[night]);
        }
    }
}
