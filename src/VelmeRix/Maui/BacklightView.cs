/*
 * Draws a soft glow behind a pressed key on an overlay view that does not consume touches.
 * ShowBacklightAt stores the key rectangle, builds a paint in the keyboard's day or night
 * backlight colour, shows the view and invalidates it. OnDraw then paints three blurred concentric
 * circles sized from that rectangle. HideBacklight clears the flag and hides the view. Both public
 * calls do nothing unless the ShowBackLight setting is on.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace VelmeRix.Maui
{
    public class BacklightView : View
    {
        private Paint _backlightPaint;
        private RectF _currentKeyRect;
        /// <summary>
        /// Set by ShowBacklightAt and cleared by HideBacklight; OnDraw paints nothing while it is
        /// false.
        /// </summary>
        private bool _shouldDrawBacklight;
        private bool _inited;

        public BacklightView(Context context) : base(context)
        {
            Initialize();
        }

        public BacklightView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        private void Initialize()
        {
            // 启用硬件加速
            SetLayerType(LayerType.Hardware, null);
            _currentKeyRect = new RectF();
            _shouldDrawBacklight = false;
            _inited = true;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Returning false leaves every touch unconsumed, so the overlay never takes presses
            // away from the views under it.
            return false;
        }

        public void HideBacklight()
        {
            if (ConfigManager.Current.ShowBackLight)
            {
                _shouldDrawBacklight = false;
                Visibility = ViewStates.Gone;
                Invalidate();
            }
        }

        public void ShowBacklightAt(RectF rect)
        {
            // Like HideBacklight, this changes nothing when ShowBackLight is off. The paint is
            // made anew each time because OnDraw changes its colour, filter and shader.
            if (ConfigManager.Current.ShowBackLight)
            {
                // The candidate view's keyboard is used when Context is an InputService that has
                // one; otherwise the first loaded keyboard is used. Index 1 of BackLightColor is
                // the night colour and index 0 is the day colour.
                var keyboard = (Context as InputService)?.CandiView?.Keyboard ?? Common.KeyboardLoader.Keyboards[0];
                _currentKeyRect = rect;
                _backlightPaint = new Paint(PaintFlags.AntiAlias);
                _backlightPaint.Color = keyboard.BackLightColor[ConfigManager.Current.IsNightMode ? 1 : 0];
                _shouldDrawBacklight = true;
                Visibility = ViewStates.Visible;
                Invalidate();
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if (_shouldDrawBacklight)
            {
                // 计算宽高比，用于自适应调整

                float aspectRatio = _currentKeyRect.Width() / _currentKeyRect.Height();

                // 计算中心点坐标
                float centerX = _currentKeyRect.CenterX();
                float centerY = _currentKeyRect.CenterY();

                // 根据按键宽高比自适应调整模糊半径和内圆半径
                float minSide = Math.Min(_currentKeyRect.Width(), _currentKeyRect.Height());
                // For a 100×60 key, minSide is 60 and the blur radius is 15. The ratio 1.67 is not
                // above 2.5, so innerRadius is 48 and the centre circle is 28.8. For a 300×60 key,
                // the ratio is 5 and innerRadius is 42.
                float blurRadius = minSide * 0.25f;  // 外圈模糊范围
                float innerRadius;

                // 长按键调整内圆半径

                if (aspectRatio > 2.5f)
                {

                    innerRadius = minSide * 0.7f;
                }
                else
                {

                    innerRadius = minSide * 0.8f;
                }


                // 提取颜色的RGB值（忽略原始透明度）
                int originalColor = (int)_backlightPaint.Color;
                // The gradient and the centre circle reuse these channels with a fixed alpha of
                // 180. The first circle and the gradient's outer stop keep the paint's own alpha.
                int r = Color.GetRedComponent(originalColor);
                int g = Color.GetGreenComponent(originalColor);
                int b = Color.GetBlueComponent(originalColor);

                // 设置外圈模糊效果
                _backlightPaint.SetMaskFilter(new BlurMaskFilter(blurRadius, BlurMaskFilter.Blur.Normal));

                // 绘制外圈
                canvas.DrawCircle(centerX, centerY, innerRadius, _backlightPaint);

                // 计算内圈颜色（半透明，使用固定透明度）
                int innerColor = (int)Color.Argb(180, r, g, b);

                // 创建径向渐变
                RadialGradient gradient = new RadialGradient(
                    centerX,
                    centerY,
                    minSide * 0.8f,
                    new int[] { innerColor, originalColor },
                    new float[] { 0.3f, 1f },
                    Shader.TileMode.Clamp
                );

                // 应用渐变并绘制内圈
                _backlightPaint.SetShader(gradient);
                // Same radius as the first circle. The gradient holds innerColor out to 30% of its
                // 0.8×minSide radius, then blends to the original colour at the edge.
                canvas.DrawCircle(centerX, centerY, innerRadius, _backlightPaint);

                // 重置画笔状态
                _backlightPaint.SetShader(null);

                // 绘制中心光圈
                _backlightPaint.Color = Color.Argb(180, r, g, b);
                // This overwrites the paint colour, so a redraw without a new ShowBacklightAt
                // starts from alpha 180.
                canvas.DrawCircle(centerX, centerY, innerRadius * 0.6f, _backlightPaint);
            }
        }


        public void ReloadView()
        {
        }
    }
}
