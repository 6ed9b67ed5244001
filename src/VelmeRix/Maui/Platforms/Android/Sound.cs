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
                // Skipped on the first call, when no earlier id has been stored.
                if (_prevId != -1)
                    _pool.Stop(_prevId);

                _prevId = _pool.Load(path, 1);
                _pool.Play(1, volume, volume, 0, 0, 1);
            }
        }
    }
}
