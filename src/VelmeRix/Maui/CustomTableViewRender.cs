/*
 * Restyles Android table views: the renderer makes the list divider transparent and supplies a
 * model renderer that adjusts each cell view the base class builds. Image cells get every text
 * view under their first child resized and their second child's background cleared. Text, switch
 * and entry cells only get the second child's background cleared.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Maui.Controls.Platform;
using System;
using Color = Android.Graphics.Color;
using ListView = Android.Widget.ListView;
using TextView = Android.Widget.TextView;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;

namespace VelmeRix.Maui;

public class CustomTableViewRender(Android.Content.Context context) : TableViewRenderer(context)
{
    /// <summary>
    /// Kept so GetModelRenderer can pass the same context to each model renderer it creates.
    /// </summary>
    private Context _context = context;

    protected override void OnElementChanged(ElementChangedEventArgs<Microsoft.Maui.Controls.TableView> e)
    {
        base.OnElementChanged(e);

        // 设置为透明Divider
        if (Control != null)
        {
                // Only set once the native list exists, so elements without a control keep the
                // default divider.
                Control.Divider = new ColorDrawable(Color.Transparent);
        }
    }

    /// <summary>
    /// Called by the base renderer to get the adapter for the list, so every row goes through
    /// CustomTableViewModelRenderer.GetView.
    /// </summary>
    protected override TableViewModelRenderer GetModelRenderer(ListView listView, Microsoft.Maui.Controls.TableView view)
    {
        return new CustomTableViewModelRenderer(_context, listView, view);
    }
}

public class CustomTableViewModelRenderer(Android.Content.Context context, ListView listView, Microsoft.Maui.Controls.TableView view)
    : TableViewModelRenderer(context, listView, view)
{
    /// <summary>
    /// Walks the view tree depth first from the given view and gives each TextView found the same
    /// text size. A null view matches no branch and is skipped, so an absent child at GetChildAt is
    /// harmless.
    /// </summary>
    private void SetTextViewStyle(View view)
    {
            // 获取View的子元素（TextView是View的子类，所以可以直接判断）
            if (view is TextView textView)
        {
            // 设置字体大小
            textView.SetTextSize(ComplexUnitType.Dip, ClassExtensions.Sp2Dp(5f));
        }

            // 递归处理子View（ViewGroup是容器，包含多个子元素）
            if (view is LinearLayout linearLayout)
        {
            // 遍历子元素，递归调用当前方法
            for (int i = 0; i < linearLayout.ChildCount; i++)
            {
                var childView = linearLayout.GetChildAt(i);
                SetTextViewStyle(childView);
            }
        }
        else if (view is ViewGroup viewGroup)// 兼容其他ViewGroup类型（FrameLayout、RelativeLayout等）
        {
            for (int i = 0; i < viewGroup.ChildCount; i++)
            {
                var childView = viewGroup.GetChildAt(i);
                SetTextViewStyle(childView);
            }
        }
    }

    /// <summary>
    /// Styles the view the base adapter returns, whether new or recycled through convertView, and
    /// always returns that same view.
    /// </summary>
    public  override View GetView(int position, View convertView, ViewGroup parent)
    {
            // 调用父类方法获取原始视图
            var cellView = base.GetView(position, convertView, parent);
        try
        {
            Cell mauiCell = GetCellForPosition(position);

            // 判断Cell类型并设置背景色
            if (mauiCell is ImageCell)
            {
                // Non-LinearLayout cell views are returned unstyled.
                LinearLayout cellLayout = cellView as LinearLayout;
                if (cellLayout != null)
                {
                    View itemTitle = cellLayout.GetChildAt(0);
                        SetTextViewStyle(itemTitle);
                        View detailImage = cellLayout.GetChildAt(1);
                        detailImage?.SetBackgroundColor(Color.Transparent);
                    }
            }
            else if (mauiCell is TextCell || mauiCell is SwitchCell || mauiCell is EntryCell)
            {
                LinearLayout cellLayout = cellView as LinearLayout;
                if (cellLayout != null)
                {
                    View detailImage = cellLayout.GetChildAt(1);
                    detailImage?.SetBackgroundColor(Color.Transparent);
                }
            }
        }
        catch (Exception ex)
        {
            // 防止因视图操作异常导致的崩溃
        }

        return cellView;
    }
}
