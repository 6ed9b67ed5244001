/*
 * Transparent overlay that draws key-press effects in one of two modes. When a WebP animation
 * exists for the current day or night mode, each press starts a one-shot animated drawable centred
 * on the key, at most five at once. Otherwise each press spawns image particles built as Particle
 * objects around a shared JavaScript engine. A background HandlerThread advances particles at the
 * target frame rate and posts redraws, and OnDraw renders them. Once a second, frame rate and
 * particle budget are re-tuned from measured frames, memory and thermal state. Separate locks
 * guard the particle and animation lists.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Jint;
using IOPath = System.IO.Path;

namespace VelmeRix.Maui;

public class ParticleEffectView : View
{
    public ParticleEffectView(Context context) : base(context)
    {
        _context = context;
        Initialize();
    }

    public ParticleEffectView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        _context = context;
        Initialize();
    }

    private Context _context;
    /// <summary>
    /// Returning false leaves touches unconsumed, so the keys beneath the overlay still receive
    /// them.
    /// </summary>
    public override bool OnTouchEvent(MotionEvent? e)
    {
        return false;
    }

    #region 性能参数配置
    private const int MIN_FPS = 24;          // 最低24帧/秒 (电影标准)
    private const int MAX_FPS = 60;          // 最高60帧/秒
    private const int DEFAULT_FPS = 45;      // 默认45帧/秒
    /// <summary>
    /// Bounds for _targetParticleCount. Starting from 50, AdjustPerformance and CheckThermalStatus
    /// keep it within 10 to 100.
    /// </summary>
    private const int MIN_PARTICLES = 10;    // 低端设备最小粒子数
    private const int MAX_PARTICLES = 100;   // 高端设备最大粒子数
    #endregion

    #region 动态控制状态
    /// <summary>
    /// Target frame rate read by both the background loop and self-scheduled redraws. It is
    /// overwritten each second by the measured rate and then adjusted.
    /// </summary>
    private int _currentFPS = DEFAULT_FPS;   // 当前目标FPS
    private int _targetParticleCount = 50;   // 目标粒子数
    /// <summary>
    /// _lastFrameTime is the previous particle draw, used for the redraw delay. _lastUpdateTime is
    /// the previous background tick, used as the particle update delta.
    /// </summary>
    private long _lastFrameTime;             // 上一帧时间戳
    private long _lastUpdateTime;            // 上一次物理更新时间
    private bool _isAnimating;               // 动画激活状态
    private int _frameCount;                 // 帧计数器
    private long _lastFpsMeasureTime;        // FPS测量时间戳

    // 线程控制
    private HandlerThread? _animationThread;
    private Handler? _animationHandler;
    /// <summary>
    /// Volatile because detach clears it on the UI thread while the background loop reads it on
    /// every tick.
    /// </summary>
    private volatile bool _isRunning;

    // 粒子管理
    private readonly List<Particle> _activeParticles = [];
    /// <summary>The image list the live particles were spawned from; their indices point into it.</summary>
    private List<Bitmap>? _particleFiles;
    private readonly Paint _paint = new(PaintFlags.AntiAlias);
    private readonly Random _random = new();
    /// <summary>
    /// Guards _activeParticles and _particleFiles, which the background loop, OnDraw and
    /// TriggerKeyDown all read or change.
    /// </summary>
    private readonly object _particlesLock = new();
    private bool _inited = false;
    /// <summary>
    /// Script text last executed in _jsEngine. TriggerKeyDown compares it with the loader's current
    /// script to decide whether to rebuild the engine.
    /// </summary>
    private string _originScript;
    private Engine _jsEngine;

    // 动画管理
    private readonly List<AnimatedImageDrawable> _activeAnimations = [];
    /// <summary>
    /// Parallel to _activeAnimations: entry i is the top-left draw offset of animation i. Both
    /// lists are added to and removed from at the same index.
    /// </summary>
    private readonly List<PointF> _animationPositions = [];
    /// <summary>
    /// Guards both animation lists across TriggerKeyDown, the end callback and OnDraw.
    /// </summary>
    private readonly Lock _animationLock = new();

    /// <summary>
    /// Forwards a drawable's end event to the supplied action; the start event is only logged.
    /// </summary>
    private class Animatable2Callback : Animatable2AnimationCallback
    {
        private Action? _onEndAction;

        public Animatable2Callback(Action? onEndAction)
        {
            _onEndAction = onEndAction;
        }

        public override void OnAnimationStart(Drawable drawable)
        {
            Log.Debug("Animation", $"Callback Start. Time={SystemClock.ElapsedRealtime()}");
        }

        public override void OnAnimationEnd(Drawable drawable)
        {
            // 调用回调方法
            _onEndAction?.Invoke();
            Log.Debug("Animation", $"Callback End. Time={SystemClock.ElapsedRealtime()}");
        }
    }
    #endregion

    /// <summary>
    /// Does nothing while particles are switched off, leaving _inited false so a later trigger or
    /// reload tries again. Otherwise it makes the view transparent and hardware-layered and sets
    /// FPS to 60 and the particle budget to 50. It then loads the configured animation script into
    /// a Jint engine that exposes a log function writing to the console.
    /// </summary>
    private void Initialize()
    {
        if (!ConfigManager.Current.ShowParticle)
        {
            return;
        }

        // 硬件加速层设置
        SetLayerType(LayerType.Hardware, null);

        // 画笔配置
        _paint.SetStyle(Paint.Style.Fill);
        SetBackgroundColor(Color.Transparent);

        // 初始化动态参数
        _currentFPS = MAX_FPS;
        _targetParticleCount = 50;

        if (_jsEngine == null)
        {
            _jsEngine = new Engine()
                     .SetValue("log", new Action<object>(o => Console.WriteLine(o.ToString())));
        }

        if (!string.IsNullOrEmpty(Common.KeyboardLoader.AnmationScript))
        {
            _originScript = Common.KeyboardLoader.AnmationScript;
            // The executed script is remembered so that a changed script can be detected later.
            _jsEngine.Execute(Common.KeyboardLoader.AnmationScript);
        }

        _inited = true;
    }



    #region 1. 生命周期管理
    /// <summary>
    /// Each attach starts a fresh background thread and loop, and detach quits it, so every
    /// attach/detach pair has its own thread.
    /// </summary>
    protected override void OnAttachedToWindow()
    {
        base.OnAttachedToWindow();

        // 创建低优先级渲染线程
        _animationThread = new HandlerThread("ParticleAnimation");
        _animationThread.Start();
        _animationHandler = new Handler(_animationThread.Looper!);
        _isRunning = true;

        // 启动主动渲染循环
        StartAnimationLoop();
    }

    private void StartAnimationLoop()
    {
        if (!_isRunning)
        {
            return;
        }

        // One tick advances particles by the real time since the last tick, asks for a redraw and
        // reschedules itself. The delay subtracts the tick's own work from the frame interval: at
        // 45 FPS the interval is 1000 / 45 = 22 ms in integer division, so 5 ms of work gives a 17
        // ms delay, and the delay never drops below zero.
        _animationHandler!.Post(() =>
        {
            var frameStart = SystemClock.ElapsedRealtime();

            // With no particles the tick skips updating and redrawing but still reschedules, so
            // the loop idles until _isRunning is cleared.
            if (_activeParticles.Count > 0)
            {
                // 计算实际渲染间隔
                var deltaTime = frameStart - _lastUpdateTime;
                UpdateParticles(deltaTime);
                _lastUpdateTime = frameStart;

                PostInvalidate();
            }

            // 精确控制帧率间隔
            var targetInterval = 1000 / _currentFPS;
            var elapsed = SystemClock.ElapsedRealtime() - frameStart;
            var sleepTime = Math.Max(0, targetInterval - elapsed);

            _animationHandler.PostDelayed(StartAnimationLoop, sleepTime);
        });
    }

    /// <summary>
    /// _isRunning is cleared before the thread quits, so a tick still in progress does not schedule
    /// another. Live particles are then dropped.
    /// </summary>
    protected override void OnDetachedFromWindow()
    {
        _isRunning = false;
        _animationThread?.QuitSafely();
        ReleaseResources();
        base.OnDetachedFromWindow();
    }
    #endregion

    #region 2. 粒子触发接口
    /// <summary>
    /// x and y are the particle spawn point, and rect is the key bounds used to centre WebP
    /// animations. A configured WebP file takes precedence: after handling it the method returns
    /// whether or not it decoded, so image particles are used only when the current mode has no
    /// WebP.
    /// </summary>
    public void TriggerKeyDown(float x, float y, RectF rect)
    {
        if (!ConfigManager.Current.ShowParticle)
        {
            return;
        }
        if (!_inited)
        {
            Initialize();
        }

        // Both sources are picked by day/night mode on every press, so a mode switch takes effect
        // on the next key press.
        List<Bitmap>? animationFiles = ConfigManager.Current.IsNightMode ? Common.KeyboardLoader.NightAnmationFiles : Common.KeyboardLoader.AnmationFiles;
        byte[]? webpFile = ConfigManager.Current.IsNightMode ? Common.KeyboardLoader.NightWebpFile : Common.KeyboardLoader.WebpFile;

        if (webpFile != null)  // 处理WebP动画
        {
            using (_animationLock.EnterScope())
            {
                try
                {
                    var source = ImageDecoder.CreateSource(webpFile); 
                    // A new drawable is decoded for each press, so every animation has its own
                    // playback state and end callback.
                    var animatedDrawable = ImageDecoder.DecodeDrawable(source) as AnimatedImageDrawable;

                    // Count 4 still passes, so a fifth animation can be added; at most five play
                    // at once.
                    if (_activeAnimations.Count > 4)  // 限制同时存在的动画数量
                    {
                        return;
                    }

                    Animatable2Callback? callback = null;

                    if (animatedDrawable != null)
                    {
                        // 创建独立作用域的回调
                        callback = new(() =>
                        {
                            // Runs when the animation ends and takes the lock because new presses
                            // and drawing use the same lists. Removing at the same index keeps
                            // both lists aligned. The callback variable is read only now, after it
                            // was assigned, so the callback can unregister itself.
                            using (_animationLock.EnterScope())
                            {
                                int index = _activeAnimations.IndexOf(animatedDrawable);
                                if (index >= 0)
                                {
                                    _activeAnimations.RemoveAt(index);
                                    _animationPositions.RemoveAt(index);
                                    if (callback != null)
                                    {
                                        animatedDrawable.UnregisterAnimationCallback(callback);
                                    }                                        
                                    PostInvalidate();
                                }
                            }
                        });
                        // 注册动画结束回调
                        animatedDrawable.RegisterAnimationCallback(callback);

                        // 设置动画位置
                        animatedDrawable.SetBounds(0, 0,
                            animatedDrawable.IntrinsicWidth,
                            animatedDrawable.IntrinsicHeight);

                        // 设置动画播放一次
                        animatedDrawable.RepeatCount = 0;

                        // 计算动画位置（居中显示在按键上方）
                        float animX = rect.CenterX() - animatedDrawable.IntrinsicWidth / 2f;
                        // Together with the line above, this centres the drawable on the key. For
                        // example, a rect centred at (100, 40) with an 80×60 drawable gives a
                        // top-left of (60, 10).
                        float animY = rect.CenterY() - animatedDrawable.IntrinsicHeight / 2f;

                        // 添加到活跃动画列表
                        _activeAnimations.Add(animatedDrawable);
                        _animationPositions.Add(new PointF(animX, animY));

                        // With RepeatCount 0 the drawable plays once, so its end callback fires
                        // and removes it from the lists.
                        animatedDrawable.Start();

                        PostInvalidate();

                        Log.Debug("Animation", $"Start. Time={SystemClock.ElapsedRealtime()}");
                    }

                    return;
                }
                catch (Exception ex)
                {
                    Log.Error("WebP", $"创建动画失败: {ex.Message}");
                    return;
                }
            }
        }

        if (animationFiles.Count > 0)  // 处理多图片动画
        {
            // If the loader's script changed since the engine ran it, the old engine is disposed
            // and a new one runs the new script. With no script the engine is left null.
            if (Common.KeyboardLoader.AnmationScript != _originScript)
            {
                if (_jsEngine != null)
                {
                    _jsEngine.Dispose();
                    _jsEngine = null;
                }
                if (!string.IsNullOrEmpty(Common.KeyboardLoader.AnmationScript))
                {
                    _jsEngine = new Engine()
                         .SetValue("log", new Action<object>(o => Console.WriteLine(o.ToString())));
                    _originScript = Common.KeyboardLoader.AnmationScript;
                    _jsEngine.Execute(Common.KeyboardLoader.AnmationScript);
                }
            }

            lock (_particlesLock)
            {
                // Particles from another image list (the other day/night mode, or an earlier load of
                // the colour scheme) are dropped, since their indices do not point into this one.
                if (_particleFiles != animationFiles)
                {
                    _activeParticles.Clear();
                    _particleFiles = animationFiles;
                }

                // 粒子总数限制
                if (_activeParticles.Count >= _targetParticleCount)
                {
                    return;
                }

                // 批量触发控制
                int maxSpawn = Math.Min(4, animationFiles.Count);
                maxSpawn = Math.Min(maxSpawn, _targetParticleCount - _activeParticles.Count);

                for (int i = 0; i < maxSpawn; i++)
                {
                    int rndIndex = _random.Next(animationFiles.Count);
                    // When every image fits into one batch, images are used in order instead of at
                    // random: 3 images with room for 3 give indices 0, 1, 2. Otherwise indices are
                    // random and may repeat.
                    if (maxSpawn == animationFiles.Count)
                    {
                        rndIndex = i;
                    }

                    var particle = new Particle(_jsEngine);
                    // Only particles whose Initialize reports success are kept, so a batch can add
                    // fewer than maxSpawn.
                    if (particle.Initialize(rndIndex, _random, _context, x, y))
                    {
                        _activeParticles.Add(particle);
                    }
                }
            }

            StartAnimation();
        }
    }
    #endregion

    #region 3. 核心渲染逻辑
    /// <summary>
    /// Draws whichever mode TriggerKeyDown uses, chosen by the same day/night WebP check, so the
    /// two modes never draw in the same frame.
    /// </summary>
    protected override void OnDraw(Canvas? canvas)
    {
        base.OnDraw(canvas);
        // 1. 绘制webp动画
        if ((ConfigManager.Current.IsNightMode ? Common.KeyboardLoader.NightWebpFile : Common.KeyboardLoader.WebpFile) != null)
        {
            if (_activeAnimations.Count == 0)
            {
                return;
            }

            // 清除背景
            canvas.DrawColor(Color.Transparent, PorterDuff.Mode.Clear);

            bool needsRedraw = false;

            // 在同步块内遍历动画列表
            using (_animationLock.EnterScope())
            {
                Log.Debug("Animation", $"Frame at {SystemClock.ElapsedRealtime()}, Animations={_activeAnimations.Count}");
                for (int i = 0; i < _activeAnimations.Count; i++)
                {
                    var drawable = _activeAnimations[i];

                    // Only running drawables are drawn. A finished one stays in the list until its
                    // end callback removes it.
                    if (drawable.IsRunning)
                    {
                        int save = canvas.Save();
                        canvas.Translate(_animationPositions[i].X, _animationPositions[i].Y);
                        drawable.Draw(canvas);
                        canvas.RestoreToCount(save);
                        needsRedraw = true;
                    }
                }
            }

            // 如果还有活跃动画，继续请求重绘
            if (needsRedraw && _activeAnimations.Count > 0)
            {
                PostInvalidateOnAnimation();  // 使用更高效的动画绘制调度
            }
        }
        else // 2. 绘制动图粒子
        {
            if (_activeParticles == null || _activeParticles.Count <= 0)
            {
                return;
            }

            // 帧开始时间戳（用于性能分析）
            var frameStartTime = SystemClock.ElapsedRealtime();

            // FPS计算
            long now = SystemClock.ElapsedRealtime();
            // Once a second, the number of draws since the last measurement becomes the current
            // FPS, and AdjustPerformance then corrects it. Any measured rate below 29, including
            // 0, goes through the reduce branch and leaves this block at 24 or more.
            if (now - _lastFpsMeasureTime >= 1000)
            {
                _currentFPS = _frameCount;
                Log.Debug("Particle", $"FPS={_currentFPS}, Particles={_activeParticles.Count}");
                _frameCount = 0;
                _lastFpsMeasureTime = now;

                AdjustPerformance();
            }
            _frameCount++;

            // 统计可见粒子数
            int visibleParticles = 0;

            int totalparticles = 0;

            // 渲染粒子
            lock (_particlesLock)
            {
                totalparticles = _activeParticles.Count;
                List<Bitmap>? animationFiles = _particleFiles;
                foreach (Particle particle in _activeParticles)
                {
                    ParticleDrawData? data = particle.GetDrawData();
                    // Particles that are finished or almost transparent are skipped and not
                    // counted as visible.
                    if (data == null || data.Alpha <= 0.01f)
                    {
                        continue;
                    }

                    // data.Index points into the list that rndIndex was chosen from at spawn time.
                    Bitmap bmp = animationFiles[data.Index];

                    // 性能测量开始
                    long drawStart = SystemClock.ElapsedRealtime();

                    visibleParticles++;

                    // Translate, rotate and then scale make the particle position the pivot for
                    // both. Drawing the bitmap at minus half its size centres it on that point, so
                    // a 64×32 bitmap is drawn from (-32, -16).
                    canvas.Save();

                    // 应用变换
                    canvas.Translate(data.X, data.Y);
                    canvas.Rotate(data.Rotation);
                    canvas.Scale(data.Scale, data.Scale);

                    // An alpha of 0.5 becomes a paint alpha of 127 after truncation.
                    _paint.Alpha = (int)(data.Alpha * 255);
                    float left = -bmp.Width / 2f;
                    float top = -bmp.Height / 2f;
                    canvas.DrawBitmap(bmp, left, top, _paint);

                    canvas.Restore();

                    // 性能警告
                    long drawTime = SystemClock.ElapsedRealtime() - drawStart;
                    if (drawTime > 2)
                    {
                        Log.Warn("Particle", $"Slow particle draw: {drawTime}ms");
                    }
                }
            }

            // 帧性能统计
            long frameTime = SystemClock.ElapsedRealtime() - frameStartTime;
            Log.Debug("Particle",
                $"Frame stats - " +
                $"Total: {totalparticles}, " +
                $"Visible: {visibleParticles}, " +
                $"FrameTime: {frameTime}ms, " +
                $"FPS: {_currentFPS}");

            // 性能警告
            if (totalparticles > MIN_PARTICLES &&
                (float)visibleParticles / totalparticles < 0.3f)
            {
                // Reached only with more than 10 particles of which under 30% are visible; for
                // example, 5 of 20 gives 0.25.
                Log.Warn("Particle", $"Low visible particles ratio: {visibleParticles}/{totalparticles}");
            }


            // 主动渲染请求（只在需要持续渲染时）
            long targetInterval = 1000 / _currentFPS;
            // Schedules the next self-redraw for what remains of the frame interval since the
            // previous draw. The background loop also posts redraws. This path stops once
            // StopAnimation clears _isAnimating or no particles remain.
            long elapsed = SystemClock.ElapsedRealtime() - _lastFrameTime;
            long sleepTime = Math.Max(0, targetInterval - elapsed);

            if (_isAnimating && _activeParticles.Count > 0)
            {
                PostInvalidateDelayed(sleepTime);
            }

            _lastFrameTime = now;
        }
    }

    #endregion

    #region 4. 智能性能控制
    /// <summary>
    /// Below 29 FPS the particle budget drops by 10 on a low-memory device or by 5 otherwise, not
    /// under 10, and FPS drops by half that (5 or 2), not under 24. For example, measured 20 FPS
    /// with 50 particles on a normal device gives 45 particles and 24 FPS. Above 55 FPS with no
    /// low-memory state the budget grows by 5 up to 100 and FPS by 2 up to 60. Between 29 and 55
    /// only the thermal check can change anything.
    /// </summary>
    private void AdjustPerformance()
    {
        // 根据设备性能动态调整参数
        bool isLowMemory = IsLowMemoryDevice();

        // 降低帧率和粒子数
        if (_currentFPS < 29)
        {
            int reduceFactor = isLowMemory ? 10 : 5;
            _targetParticleCount = Math.Max(MIN_PARTICLES, _targetParticleCount - reduceFactor);
            _currentFPS = Math.Max(MIN_FPS, _currentFPS - reduceFactor / 2);
        }
        // 提升质量（当性能充足时）
        else if (_currentFPS > 55 && !isLowMemory && _targetParticleCount < MAX_PARTICLES)
        {
            _targetParticleCount = Math.Min(MAX_PARTICLES, _targetParticleCount + 5);
            _currentFPS = Math.Min(MAX_FPS, _currentFPS + 2);
        }

        // 温度感知降级（Android 10+特性）
        CheckThermalStatus();
    }


    /// <summary>
    /// Walks backwards so that RemoveAt does not shift elements still to be visited. A particle
    /// whose Update returns false is removed.
    /// </summary>
    private void UpdateParticles(float deltaTimeMs)
    {
        // deltaTimeMs为实际渲染间隔（单位：毫秒）
        lock (_particlesLock)
        {
            for (int i = _activeParticles.Count - 1; i >= 0; i--)
            {
                if (!_activeParticles[i].Update(deltaTimeMs))
                {
                    _activeParticles.RemoveAt(i);
                }
            }
        }
    }

    // 辅助方法
    private bool IsLowMemoryDevice()
    {
        var memInfo = new Android.App.ActivityManager.MemoryInfo();
        ((Android.App.ActivityManager)Context.GetSystemService(Context.ActivityService)).GetMemoryInfo(memInfo);
        // Reports the system's current low-memory state, not the device's total memory.
        return memInfo.LowMemory;
    }

    private void CheckThermalStatus()
    {
        // CurrentThermalStatus needs Android 10 (API 29), so older versions get no thermal
        // adjustment. At Critical or worse the particle budget halves (not below 10) and FPS drops
        // by 10 (not below 24).
        if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
        {
            var powerManager = Context.GetSystemService(Context.PowerService) as PowerManager;
            if (powerManager != null && powerManager.CurrentThermalStatus >= ThermalStatus.Critical)
            {
                _targetParticleCount = Math.Max(MIN_PARTICLES, _targetParticleCount / 2);
                _currentFPS = Math.Max(MIN_FPS, _currentFPS - 10);
            }
        }
    }
    #endregion

    #region 5. 资源管理
    /// <summary>
    /// Resets all three timestamps to now, so the first update delta, redraw interval and FPS
    /// window start fresh after particles are added.
    /// </summary>
    private void StartAnimation()
    {
        _isAnimating = true;
        _lastFrameTime = SystemClock.ElapsedRealtime();
        _lastUpdateTime = _lastFrameTime;
        _lastFpsMeasureTime = _lastFrameTime;
        PostInvalidate();
    }

    private void StopAnimation()
    {
        _isAnimating = false;
    }

    /// <summary>
    /// Stops self-scheduled redraws and drops all live particles. The background loop keeps running
    /// until detach.
    /// </summary>
    public void ReleaseResources()
    {
        StopAnimation();
        lock (_particlesLock)
        {
            _activeParticles.Clear();
        }
    }

    /// <summary>
    /// Disposes the script engine and runs Initialize again, which builds a new engine from the
    /// loader's current script. If particles are switched off, Initialize returns early and
    /// _jsEngine stays null.
    /// </summary>
    public void ReloadView()
    {
        if (_jsEngine != null)
        {
            _jsEngine.Dispose();
            _jsEngine = null;
        }
        _inited = false;
        if (!_inited)
        {
            Initialize();
        }
    }
    #endregion
}
