// Namespaces that Maui files import but that hold nothing of their own.
namespace VelmeRix.Core.Utilities { }
namespace VelmeRix.Core.Utilities.Http { }
namespace VelmeRix.Maui.Utilities { }
namespace VelmeRix.Maui.Platforms.Common { }
namespace VelmeRix.Maui.Platforms.Android.Common { }
