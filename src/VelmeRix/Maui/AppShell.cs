using Microsoft.Maui.Controls;

namespace VelmeRix.Maui;

/// <summary>
/// Shell with MainPage as its root and the routes the pages go to: explorer?path= and edit?path=.
/// </summary>
public class AppShell : Shell
{
    public AppShell()
    {
        Items.Add(new ShellContent
        {
            Title = "VelmeRix",
            Route = nameof(MainPage),
            ContentTemplate = new DataTemplate(typeof(MainPage))
        });
        Routing.RegisterRoute("explorer", typeof(FileExplorerPage));
        Routing.RegisterRoute("edit", typeof(EditContentPage));
    }
}
