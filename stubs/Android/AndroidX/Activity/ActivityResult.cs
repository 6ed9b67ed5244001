// Stand-in for AndroidX.Activity.Result: a launcher whose result the device hands back to its callback, and the contracts.
using System;

namespace AndroidX.Activity.Result
{
    public interface IActivityResultCallback : Android.Runtime.IJavaObject
    {
        void OnActivityResult(Java.Lang.Object result);
    }

    public class ActivityResultLauncher : Java.Lang.Object
    {
        /// <summary>Stub-only: a launcher answering through the callback (what RegisterForActivityResult gives).</summary>
        public ActivityResultLauncher(IActivityResultCallback callback) { Callback = callback; }

        /// <summary>Stub-only: the callback the device answers with the result.</summary>
        public IActivityResultCallback Callback { get; }

        /// <summary>Stub-only: raised by Launch (launcher, input) for the device to answer.</summary>
        public static event Action<ActivityResultLauncher, Java.Lang.Object> Launched;

        public virtual void Launch(Java.Lang.Object input) => Launched?.Invoke(this, input);
    }
}

namespace AndroidX.Activity.Result.Contract
{
    public abstract class ActivityResultContract : Java.Lang.Object
    {
    }

    public static class ActivityResultContracts
    {
        /// <summary>The system folder picker; its result is the picked tree's Uri, or null.</summary>
        public class OpenDocumentTree : ActivityResultContract
        {
        }
    }
}
