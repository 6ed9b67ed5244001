// Stands in for the speech dictation web service that [xfyy] url/appid/appkey/appsecret name (iFlytek), an outside server not had here: it recognizes the words the device says were spoken.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Speech
{
    public class DictationClient
    {
        private static readonly List<string> spoken = new List<string>();

        public DictationClient(string url, string appId, string appKey, string appSecret) { }

        /// <summary>Stub-only: the device tells the service the words a person speaks into the microphone.</summary>
        public static void Spoken(string words)
        {
            lock (spoken) spoken.Add(words);
        }

        /// <summary>The text in 16 kHz 16-bit mono PCM: the words spoken since the last request, when the audio holds sound.</summary>
        public Task<string> RecognizeAsync(byte[] pcm)
        {
            lock (spoken)
            {
                var text = pcm.Any(b => b != 0) ? string.Concat(spoken) : string.Empty;
                spoken.Clear();
                return Task.FromResult(text);
            }
        }
    }
}
