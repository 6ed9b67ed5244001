// Namespaces that engine files import but that hold nothing of their own. Those only Maui files import
// are in Maui/Namespaces.cs.
namespace VelmeRix.MIUI { }
namespace VelmeRix.Translate { }
namespace VelmeRix.Utils { }
namespace VelmeRix.Debugs { }
namespace VelmeRix.Input.Android { }
namespace VelmeRix.Input.MessageEvents { }
namespace VelmeRix.Platforms.Android.T9Search { }
namespace VelmeRix.Platforms.Maui { }
namespace VelmeRix.Models { }
namespace Cymeza.IMEWLConverter.Builders { }
namespace Cymeza.IMEWLConverter.Generaters { }
