using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace VelmeRix.Maui;

/// <summary>
/// The MAUI application: one window whose page is the Shell.
/// </summary>
public class App : Application
{
    protected override Window CreateWindow(IActivationState activationState)
    {
        return new Window(new AppShell());
    }
}
