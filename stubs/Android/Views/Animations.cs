// Stand-in for Android.Views.Animations: the interpolators the code hands to scrollers.
namespace Android.Views.Animations
{
    public interface IInterpolator : Android.Runtime.IJavaObject
    {
        float GetInterpolation(float input);
    }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => input;
    }
}
