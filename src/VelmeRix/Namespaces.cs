// Namespaces the first commit's engine files import (using lines) but nothing declares; declared empty so the imports
// resolve (GAPS §8). Those only Maui files import are in Maui/Namespaces.cs.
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
