// Stand-in for Android.OS.Vibrator and VibrationEffect: a vibrator that keeps the last effect it was given.
namespace Android.OS
{
    public class Vibrator : Java.Lang.Object
    {
        /// <summary>Stub-only: the last effect played.</summary>
        public VibrationEffect LastEffect { get; private set; }

        public void Vibrate(VibrationEffect vibe) => LastEffect = vibe;
    }

    public class VibrationEffect : Java.Lang.Object
    {
        public const int DefaultAmplitude = -1;

        private VibrationEffect(long milliseconds, int amplitude)
        {
            Milliseconds = milliseconds;
            Amplitude = amplitude;
        }

        /// <summary>Stub-only: the length and strength of the one shot.</summary>
        public long Milliseconds { get; }
        public int Amplitude { get; }

        /// <summary>As on Android, the length must be positive and the amplitude 1-255 or DefaultAmplitude.</summary>
        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude)
        {
            if (milliseconds <= 0 || (amplitude != DefaultAmplitude && (amplitude < 1 || amplitude > 255)))
                throw new System.ArgumentException("Invalid one shot vibration");
            return new VibrationEffect(milliseconds, amplitude);
        }
    }
}
