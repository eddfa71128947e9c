/*
 * Shows a short toast message on the UI thread with the toolkit's ToastPrompt; null or empty
 * messages are ignored without showing anything.
 */
using Coding4Fun.Toolkit.Controls;
using CylaLor;
using Windows.UI.Xaml;

namespace GarbeRex.Utils
{
    class ToastHelper
    {
        public static void ShowToast(string msg)
        {
            if (string.IsNullOrEmpty(msg))
                return;

            WinrtDispatcherHelper.RunInMainThread(() =>
            {
                var toastPrompt = new ToastPrompt { Message = msg };
                toastPrompt.Show();
            });
        }
    }
}
