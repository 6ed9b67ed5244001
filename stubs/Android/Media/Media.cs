// Stand-in for Android.Media.SoundPool: loads nothing and plays silently.
namespace Android.Media
{
    public class SoundPool : Java.Lang.Object
    {
        private int lastSoundId;
        private int lastStreamId;

        public int Load(string path, int priority) => ++lastSoundId;
        public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate) => ++lastStreamId;
        public void Stop(int streamID) { }

        public class Builder : Java.Lang.Object
        {
            public Builder SetMaxStreams(int maxStreams) => this;
            public SoundPool Build() => new SoundPool();
        }
    }
}
