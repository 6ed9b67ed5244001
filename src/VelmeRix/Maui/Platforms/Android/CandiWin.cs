/*
 * Draws the input engine's current text in a 50dp-high strip, inset 5dp from the left and
 * vertically centred, and ShowBuffer hides, shows or repaints it after the text changes.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using VelmeRix.Maui.Common;

namespace VelmeRix.Maui.Platforms.Android
{
    public class CandiWin : View
    {
        private Context _context;
        /// <summary>
        /// Screen height in pixels, read once at construction and used as the preferred width in
        /// OnMeasure.
        /// </summary>
        private int windowHeight;
        private Paint _textPaint;
        public const String TAG = "VelmeRix";
        public CandiWin(Context context) : base(context)
        {
            _context = context;
            windowHeight = context.Resources.DisplayMetrics.HeightPixels;

            _textPaint = new Paint();
            _textPaint.Color = Color.Black;
            _textPaint.TextSize = 64;
        }
        public void ShowBuffer()
        {
            // Empty text hides the strip entirely, so it takes no layout space; text shows it again.
            if (string.IsNullOrEmpty(ImeEngine.Current.CurrentText))
            {
                Visibility = ViewStates.Gone;
                return;
            }
            Visibility = ViewStates.Visible;
            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (!string.IsNullOrEmpty(ImeEngine.Current.CurrentText))
            {
                Paint.FontMetrics fontMetrics = _textPaint.GetFontMetrics();
                //计算文字baseline
                float baseline = Dpi2px(50) / 2 + (fontMetrics.Bottom - fontMetrics.Top) / 2 - fontMetrics.Bottom;
                canvas.DrawText(ImeEngine.Current.CurrentText, Dpi2px(5), baseline, _textPaint);
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // ResolveSize keeps the preferred size unless the parent's spec limits or fixes it.
            int width = ResolveSize(windowHeight, widthMeasureSpec);
            int height = ResolveSize(Dpi2px(50), heightMeasureSpec);
            SetMeasuredDimension(width, height);//设置控件的宽高
        }

        /// <summary>
        /// dip和px转换
        /// </summary>
        /// <param name="dpValue"></param>
        /// <returns></returns>
        public int Dpi2px(float dpValue)
        {
            float scale = _context.Resources.DisplayMetrics.Density;
            // Adding 0.5 before truncation rounds to the nearest pixel, e.g. 50dp at density 2.75
            // gives 137.5 + 0.5, so 138.
            return (int)(dpValue * scale + 0.5f);
        }
    }
}
