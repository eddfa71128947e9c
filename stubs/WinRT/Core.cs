// Stand-in for the Windows Runtime: the app's view and its UI-thread dispatcher
// (Windows.ApplicationModel.Core, Windows.UI.Core), and the network state
// (Windows.Networking.Connectivity).
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Core;

namespace Windows.ApplicationModel.Core
{
    public static class CoreApplication
    {
        private static readonly CoreApplicationView _mainView = new CoreApplicationView();

        public static CoreApplicationView MainView
        {
            get { return _mainView; }
        }
    }

    public sealed class CoreApplicationView
    {
        private readonly CoreWindow _coreWindow = new CoreWindow();

        public CoreWindow CoreWindow
        {
            get { return _coreWindow; }
        }
    }
}

namespace Windows.UI.Core
{
    public delegate void DispatchedHandler();

    public enum CoreDispatcherPriority
    {
        Low = -1,
        Normal = 0,
    }

    public sealed class CoreWindow
    {
        private readonly CoreDispatcher _dispatcher = new CoreDispatcher();

        public CoreDispatcher Dispatcher
        {
            get { return _dispatcher; }
        }
    }

    /// <summary>
    /// The one UI thread: runs queued handlers in order, with a synchronization context so that
    /// awaits on it come back to it. A handler's exception goes to the application as unhandled.
    /// </summary>
    public sealed class CoreDispatcher
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;

        internal CoreDispatcher()
        {
            _thread = new Thread(this.Loop) { IsBackground = true, Name = "UI thread" };
            _thread.Start();
        }

        public bool HasThreadAccess
        {
            get { return Thread.CurrentThread == _thread; }
        }

        /// <summary>
        /// Completes once the handler ran. Handlers run in the order queued, whatever the priority.
        /// </summary>
        public IAsyncAction RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            var done = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            this.Post(() =>
            {
                try
                {
                    agileCallback();
                }
                finally
                {
                    done.TrySetResult(null);
                }
            });
            return new TaskAsyncAction(done.Task);
        }

        internal void Post(Action action)
        {
            _queue.Add(action);
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Windows.UI.Xaml.Application.OnUnhandledException(ex);
                }
            }
        }

        private sealed class DispatcherSynchronizationContext : SynchronizationContext
        {
            private readonly CoreDispatcher _dispatcher;

            public DispatcherSynchronizationContext(CoreDispatcher dispatcher)
            {
                _dispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _dispatcher.Post(() => d(state));
            }
        }
    }
}

namespace Windows.Networking.Connectivity
{
    public static class NetworkInformation
    {
        /// <summary>
        /// A profile while the machine has a network interface up, else null.
        /// </summary>
        public static ConnectionProfile GetInternetConnectionProfile()
        {
            return global::System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? new ConnectionProfile() : null;
        }
    }

    public sealed class ConnectionProfile
    {
    }
}
