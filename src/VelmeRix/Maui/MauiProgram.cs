/*
 * Builds the MAUI app, enabling the Community Toolkit and registering CustomTableViewRender as the
 * handler for TableView.
 */
using CommunityToolkit.Maui;
using Microsoft.Maui.Controls;
using VelmeRix.Core.Helpers;

namespace VelmeRix.Maui;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        // 创建MauiAppBuilder
        var builder = MauiApp.CreateBuilder();

        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit(null)
            // 配置处理器
            .ConfigureMauiHandlers(handlers =>
            {
                // Every TableView in the app is rendered by CustomTableViewRender instead of the
                // default handler.
                handlers.AddHandler(typeof(TableView), typeof(CustomTableViewRender));
            });
        return builder.Build();
    }
}
