/*
 * Plays short sound files through one shared SoundPool that is created on first use with room for
 * two streams. The previous stream is stopped before each new sound starts.
 */
using Android.Media;

namespace VelmeRix.Maui;

internal class Sound
{
    static int _streamId = -1;
    static SoundPool _pool = null;
    /// <summary>
    /// Sample ids by file path, so each file is loaded into the pool once and then reused.
    /// </summary>
    static Dictionary<string, int> _fileIds = [];

    public static void Play(string path, float volume)
    {
        {
            if (_pool == null)
            {
                SoundPool.Builder builder = new();
                builder.SetMaxStreams(2);
                _pool = builder.Build();
            }
            if (_pool != null)
            {
                //先停止之前的音频
                //note: 老版本的api 在pool中，只能播放一个音频文件，所以要停止之前的文件
                //低版本的api，最多同时播放 streamMaxCount 个文件
                if (_streamId != -1)
                {
                    _pool.Stop(_streamId);
                }

                int fId = -1;
                if (!_fileIds.TryGetValue(path, out fId))
                {
                    fId = _pool.Load(path, 1);
                    _fileIds.Add(path, fId);
                }

                // Plays at equal left and right volume, with priority 0, no loop and normal rate.
                // The stream id is kept so the next call can stop it.
                _streamId = _pool.Play(fId, volume, volume, 0, 0, 1);
            }
        }
    }
}
