/*
 * Code-behind for a page that only loads its XAML layout.
 */
using Microsoft.Maui.Controls;

namespace VelmeRix.Maui;

public partial class InitPage : ContentPage
{
    public InitPage()
    {
        InitializeComponent();
    }
}
