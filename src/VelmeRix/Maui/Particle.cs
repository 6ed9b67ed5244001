/*
 * Drives one particle whose state lives in a Jint JavaScript engine. Initialize picks the day or
 * night animation bitmap, passes its size and the start point to the script's InitializeParticle,
 * and keeps the returned index. Update and GetDrawData pass that index to UpdateParticle and
 * GetParticleData. Each call logs any exception and returns false or null instead.
 */
using Jint;
using static VelmeRix.ConfigManager;

namespace VelmeRix.Maui;

public class Particle(Engine jsEngine)
{
    private Engine je = jsEngine;
    private int _particleIndex;

    public bool Initialize(int index, Random random, Android.Content.Context context, float startX, float startY)
    {
        try
        {
            if (je == null) return false;

            // The index must be valid in whichever list is chosen; an out-of-range index throws,
            // is caught below, and yields false.
            var bmp = ConfigManager.Current.IsNightMode
                ? Common.KeyboardLoader.NightAnmationFiles[index]
                : Common.KeyboardLoader.AnmationFiles[index];

            _particleIndex = (int)je.Invoke("InitializeParticle", index, bmp.Width, bmp.Height, random, context, startX, startY).AsNumber();
            // A negative index from the script counts as failure.
            return _particleIndex >= 0;
        }
        catch (Exception e)
        {
            Logger?.Log("粒子-Initialize异常", e);
            return false;
        }
    }
    public bool Update(float deltaTime)
    {
        try
        {
            if (je == null) return false;
            // False also comes from a null engine or a thrown exception, so callers cannot tell
            // these apart from the script's own false.
            return je.Invoke("UpdateParticle", _particleIndex, deltaTime).AsBoolean();
        }
        catch (Exception e)
        {
            Logger?.Log("粒子-Update异常", e);
            return false;
        }
    }
    public ParticleDrawData GetDrawData()
    {
        try
        {
            if (je == null) return null;

            var jsResult = je.Invoke("GetParticleData", _particleIndex);
            // A non-object result, such as undefined, yields null rather than throwing.
            if (!jsResult.IsObject()) return null;

            // With dynamic access, a missing or non-numeric field throws at runtime; the catch
            // below turns that into null.
            dynamic particle = jsResult.ToObject();

            return new ParticleDrawData
            {
                X = (float)particle.x,
                Y = (float)particle.y,
                Index = (int)particle.index,
                Rotation = (float)particle.rotation,
                Scale = (float)particle.scale,
                Alpha = (float)particle.alpha
            };
        }
        catch (Exception e)
        {
            Logger?.Log("粒子-GetDrawData", e);
            return null;
        }
    }
}

/// <summary>
/// Carries one snapshot of the script's particle fields.
/// </summary>
public class ParticleDrawData
{
    public float X { get; set; }
    public float Y { get; set; }
    public int Index { get; set; }
    public float Rotation { get; set; }
    public float Scale { get; set; }
    public float Alpha { get; set; }
}
