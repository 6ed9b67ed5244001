using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace VelmeRix.Maui.Platforms.Android
{
    internal class Sound
    {
        /// <summary>
        /// Shared by all callers and created on first use.
        /// </summary>
        static SoundPool _pool;
        static int _prevId = -1;
        static Dictionary<string, int> _soundIds = new Dictionary<string, int>();
        public static void Play(string path, float volume)
        {
            if (_pool == null)
            {
                SoundPool.Builder builder = new SoundPool.Builder();
                // At most two sounds can play at the same time.
                builder.SetMaxStreams(2);

                _pool = builder.Build();
            }

            if (_pool != null)
            {
                // Skipped on the first call, when no earlier stream has been played.
                if (_prevId != -1)
                    _pool.Stop(_prevId);

                // Each path is loaded once; later calls play its sound id again.
                if (!_soundIds.TryGetValue(path, out int soundId))
                {
                    soundId = _pool.Load(path, 1);
                    _soundIds.Add(path, soundId);
                }
                _prevId = _pool.Play(soundId, volume, volume, 0, 0, 1);
            }
        }
    }
}
