// Stands in for CommunityToolkit.Maui's Toast, IToast and ToastDuration; the device shows the toast.
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }

    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        // Stub-only: the device subscribes to show the toast's text; with no subscriber it goes to the console.
        public static event Action<string> Shown;

        private string _text;

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
        {
            return new Toast { _text = message };
        }

        public Task Show(CancellationToken token = default)
        {
            var shown = Shown;
            if (shown != null)
            {
                shown(_text);
            }
            else
            {
                Console.WriteLine(_text);
            }
            return Task.CompletedTask;
        }
    }
}
