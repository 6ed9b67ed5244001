// Stand-in for Android/Java namespaces the code names in `using` lines but takes no type from: one internal placeholder each.
namespace Android.Annotation { internal static class NamespacePlaceholder { } }
namespace Android.Hardware.Input { internal static class NamespacePlaceholder { } }
namespace Android.Hardware.Lights { internal static class NamespacePlaceholder { } }
namespace Android.Icu.Text { internal static class NamespacePlaceholder { } }
namespace Android.Icu.Util { internal static class NamespacePlaceholder { } }
namespace Android.Telephony.Ims { internal static class NamespacePlaceholder { } }
namespace AndroidX.Activity.Result.Contract { internal static class NamespacePlaceholder { } }
namespace Java.Math { internal static class NamespacePlaceholder { } }
namespace Java.Nio.FileNio { internal static class NamespacePlaceholder { } }
namespace Java.Util.Functions { internal static class NamespacePlaceholder { } }
