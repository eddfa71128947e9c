using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace GarbeRex.Tests
{
    /// <summary>
    /// One run of the app as Application.Start makes it, launched with the given arguments, its
    /// requests sent to the service stand-in (or to the proxy given).
    /// </summary>
    sealed class AppRun : IDisposable
    {
        private readonly int _outputMark;

        public AppRun(string arguments, string proxy = null)
        {
            TestSetup.StartService();
            if (proxy != null)
            {
                WebRequest.DefaultWebProxy = new WebProxy(proxy, true);
            }
            _outputMark = TestSetup.OutputText.Length;
            var created = new ManualResetEventSlim();
            this.Ended = Task.Factory.StartNew(() => Application.Start(p => { new App(); created.Set(); }, arguments), TaskCreationOptions.LongRunning);
            created.Wait(TimeSpan.FromSeconds(10));
        }

        public Task Ended { get; private set; }

        public Frame Frame
        {
            get { return (Frame)Window.Current.Content; }
        }

        public object Page
        {
            get { return this.Ui(() => this.Frame.Content); }
        }

        /// <summary>
        /// What the app wrote to the console during this run.
        /// </summary>
        public string Output
        {
            get { return TestSetup.OutputText.Substring(_outputMark); }
        }

        public T Ui<T>(Func<T> action)
        {
            var dispatcher = CoreApplication.MainView.CoreWindow.Dispatcher;
            if (dispatcher.HasThreadAccess)
            {
                return action();
            }
            T result = default(T);
            dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => result = action()).AsTask().Wait();
            return result;
        }

        public void Ui(Action action)
        {
            this.Ui(() => { action(); return 0; });
        }

        /// <summary>
        /// Waits until the condition, checked on the UI thread, holds.
        /// </summary>
        public async Task Until(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!this.Ui(condition))
            {
                Assert.True(DateTime.UtcNow < end, "timed out waiting");
                await Task.Delay(20);
            }
        }

        public Task Toast(string message)
        {
            return this.Until(() => this.Output.Contains("Toast: " + message));
        }

        public void Dispose()
        {
            Application.Current.Exit();
            this.Ended.Wait(TimeSpan.FromSeconds(10));
        }
    }
}
