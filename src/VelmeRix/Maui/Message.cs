namespace VelmeRix.Core.Helpers;

/// <summary>
/// App messages; GlobalContext.Messages holds their contents.
/// </summary>
public class Message
{
    public class Content
    {
    }
}
