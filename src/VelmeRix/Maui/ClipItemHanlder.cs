/*
 * Swipe handler for the clipboard history list. Swiping an entry left deletes it unless it is
 * pinned, and swiping right opens the split view for that entry; drag to reorder is not enabled.
 * The swiped row's adapter position indexes ClipTools.ClipItems directly, so the adapter must show
 * that list in the same order.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace VelmeRix.Maui;

public class ClipItemHanlder(InputService service, RecyclerView detailView) : ItemTouchHelper.Callback
{
    InputService _inputService = service;
    RecyclerView _detailView = detailView;

    public override int GetMovementFlags(RecyclerView p0, RecyclerView.ViewHolder p1)
    {
        // Swipe is allowed in both horizontal directions, and no drag directions are given.
        return MakeFlag(ItemTouchHelper.ActionStateSwipe, ItemTouchHelper.Left | ItemTouchHelper.Right);
    }

    public override bool OnMove(RecyclerView p0, RecyclerView.ViewHolder p1, RecyclerView.ViewHolder p2)
    {
        return false;
    }

    public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
    {
        try
        {
            if (direction == ItemTouchHelper.Left)
            {
                int position = viewHolder.AbsoluteAdapterPosition;
                ClipItem ci = ClipTools.ClipItems[position];
                var adapater = _detailView.GetAdapter() as CustomAdapater<ClipItem>;

                // A pinned entry is kept. Notifying the adapter rebinds the rows, so the
                // swiped-away view is shown again.
                if (!ci.Pined)
                {
                    _ = ClipTools.RemoveItem(ci.Content); // 从数据库中删除此文本
                    adapater?.SetData(ClipTools.ClipItems);
                }
                else
                {
                    adapater?.NotifyDataSetChanged();
                }
            }
            else if (direction == ItemTouchHelper.Right) // 拆分
            {
                int position = viewHolder.AbsoluteAdapterPosition;
                ClipItem ci = ClipTools.ClipItems[position];
                // The touch helper is detached before the split view is shown, so this callback
                // stops handling swipes on the list.
                _inputService.CurrentItemTouchHelper?.AttachToRecyclerView(null);
                _inputService.ShowSplitClipView(ci);
            }
        }
        catch (Exception ex)
        {
            ConfigManager.Logger?.Log("剪贴板滑动失败!", ex);
        }
    }
}
