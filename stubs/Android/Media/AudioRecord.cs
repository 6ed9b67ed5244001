// Stand-in for Android.Media.AudioRecord: the phone's microphone; it hears the sound the device gives while recording.
using System.Collections.Generic;
using System.Threading;

namespace Android.Media
{
    public enum AudioSource { Mic = 1 }

    public enum ChannelIn { Mono = 16 }

    public enum Encoding { Pcm16bit = 2 }

    public class AudioRecord : Java.Lang.Object
    {
        private static readonly List<AudioRecord> recording = new List<AudioRecord>();
        private readonly Queue<byte> heard = new Queue<byte>();
        private bool stopped;

        public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes) { }

        /// <summary>Stub-only: sound reaches the microphone (PCM bytes); every recording running hears it, none other does.</summary>
        public static void Hear(byte[] sound)
        {
            lock (recording)
            {
                foreach (var record in recording)
                {
                    lock (record.heard)
                    {
                        foreach (var b in sound) record.heard.Enqueue(b);
                        Monitor.PulseAll(record.heard);
                    }
                }
            }
        }

        public void StartRecording()
        {
            lock (recording) recording.Add(this);
        }

        public void Stop()
        {
            lock (recording) recording.Remove(this);
            lock (heard)
            {
                stopped = true;
                Monitor.PulseAll(heard);
            }
        }

        public void Release() => Stop();

        /// <summary>Waits until sound is heard; after Stop it gives what was heard before, then 0.</summary>
        public int Read(byte[] audioData, int offsetInBytes, int sizeInBytes)
        {
            lock (heard)
            {
                while (heard.Count == 0 && !stopped) Monitor.Wait(heard);
                var count = System.Math.Min(sizeInBytes, heard.Count);
                for (var i = 0; i < count; i++) audioData[offsetInBytes + i] = heard.Dequeue();
                return count;
            }
        }
    }
}
