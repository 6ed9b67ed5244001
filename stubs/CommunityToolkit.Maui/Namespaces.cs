// Stands in for the CommunityToolkit.Maui namespaces the code names in a using but takes nothing from.
namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ObservableCollectionExtensions
    {
    }
}

namespace CommunityToolkit.Maui.Storage
{
    public static class FolderPicker
    {
    }
}
