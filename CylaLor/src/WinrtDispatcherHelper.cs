/*
 * Queues the action on the main view's UI dispatcher at normal priority and returns without
 * waiting for it to run.
 */
using Windows.ApplicationModel.Core;
using Windows.UI.Core;

namespace CylaLor
{
    public class WinrtDispatcherHelper
    {
        public static void RunInMainThread(DispatchedHandler action)
        {
            CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, action);
        }
    }
}
