/*
 * Holds the app's root Frame in a static field and sends all navigation through it. Init must run
 * after Window.Current.Content has been set to a Frame; otherwise the field stays null and every
 * navigation method throws NavigationExcemtion.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace CylaLor
{
    public class NavigationHelper
    {
        public class NavigationExcemtion : System.Exception
        {
            public NavigationExcemtion(string message) : base(message) { }
        }

        private static Frame _rootFrame;
        public static void Init()
        {
            _rootFrame = Window.Current.Content as Frame;
        }

        /// <summary>
        /// Returns Frame.Navigate's result, which is false when the navigation did not happen.
        /// </summary>
        public static bool Navigate(System.Type sourcePageType)
        {
            if (_rootFrame == null)
            {
                throw new NavigationExcemtion("Root Frame is null, please ensure that calling NavigationHelper.Init() before any other method");
            }
            return _rootFrame.Navigate(sourcePageType);
        }

        public static bool Navigate(System.Type sourcePageType, object parameter)
        {
            if (_rootFrame == null)
            {
                throw new NavigationExcemtion("Root Frame is null, please ensure that calling NavigationHelper.Init() before any other method");
            }
            return _rootFrame.Navigate(sourcePageType, parameter);
        }

        /// <summary>
        /// With no back history this exits the application, so a back request on the first page
        /// closes the app.
        /// </summary>
        public static void GoBack()
        {
            if (_rootFrame == null)
            {
                throw new NavigationExcemtion("Root Frame is null, please ensure that calling NavigationHelper.Init() before any other method");
            }
            if (_rootFrame.CanGoBack)
            {
                _rootFrame.GoBack();
            }
            else
            {
                Application.Current.Exit();
            }
            
        }
    }
}
