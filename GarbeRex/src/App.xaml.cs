using CylaLor;
using DataModel;
using GarbeRex.Utils;
using GarbeRex.View;
using Windows.ApplicationModel.Activation;
using Windows.Phone.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace GarbeRex
{
    /// <summary>
    /// The app: a root Frame as the window's content, the back key, and the log of the exceptions
    /// that nothing handled.
    /// </summary>
    public sealed partial class App : Application
    {
        public App()
        {
            this.InitializeComponent();
            this.UnhandledException += App_UnhandledException;
            HardwareButtons.BackPressed += HardwareButtons_BackPressed;
        }

        protected override void OnLaunched(LaunchActivatedEventArgs e)
        {
            Frame rootFrame = Window.Current.Content as Frame;
            if (rootFrame == null)
            {
                rootFrame = new Frame();
                Window.Current.Content = rootFrame;
            }
            NavigationHelper.Init();

            if (rootFrame.Content == null)
            {
                // The launch arguments name the game whose lives are shown first.
                rootFrame.Navigate(typeof(GameLivePage), new GameInfo { Id = e.Arguments });
            }
            Window.Current.Activate();
        }

        private void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            e.Handled = true;
            NavigationHelper.GoBack();
        }

        private void App_UnhandledException(object sender, Windows.UI.Xaml.UnhandledExceptionEventArgs e)
        {
            Log.LogExceptionInFile(e.Exception.ToString());
            SessionManager.IsExceptionHappened = true;
        }
    }
}
