// Stands in for CommunityToolkit.Maui's AppBuilderExtensions and Options.
using System;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public class Options
    {
    }

    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Registers nothing; only runs options.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder, Action<Options> options = null)
        {
            options?.Invoke(new Options());
            return builder;
        }
    }
}
