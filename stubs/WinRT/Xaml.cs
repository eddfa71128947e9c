// Stand-in for the Windows Runtime: the core of its XAML framework (Windows.UI.Xaml): dependency
// objects, elements, the application and its window, page navigation and incremental loading.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Core;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Windows.UI.Xaml
{
    public enum Visibility
    {
        Visible = 0,
        Collapsed = 1,
    }

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public sealed class DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(object newValue)
        {
            this.NewValue = newValue;
        }

        public object NewValue { get; private set; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
            : this(defaultValue, null)
        {
        }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            this.DefaultValue = defaultValue;
            this.PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public sealed class DependencyProperty
    {
        private DependencyProperty(string name, PropertyMetadata metadata)
        {
            this.Name = name;
            this.Metadata = metadata ?? new PropertyMetadata(null);
        }

        internal string Name { get; private set; }
        internal PropertyMetadata Metadata { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(name, typeMetadata);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(name, defaultMetadata);
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public CoreDispatcher Dispatcher
        {
            get { return CoreApplication.MainView.CoreWindow.Dispatcher; }
        }

        /// <summary>
        /// Raised after a dependency property took a new value (two-way bindings listen to it).
        /// </summary>
        internal event Action<DependencyProperty> ValueChanged;

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return _values.TryGetValue(dp, out value) ? value : dp.Metadata.DefaultValue;
        }

        /// <summary>
        /// The property's callback is raised when the value changes.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            var old = this.GetValue(dp);
            _values[dp] = value;
            if (!object.Equals(old, value))
            {
                if (dp.Metadata.PropertyChangedCallback != null)
                {
                    dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(value));
                }
                if (this.ValueChanged != null)
                {
                    this.ValueChanged(dp);
                }
            }
        }
    }

    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);

    public sealed class ApplicationInitializationCallbackParams
    {
    }

    public sealed class UnhandledExceptionEventArgs
    {
        internal UnhandledExceptionEventArgs(Exception exception)
        {
            this.Exception = exception;
            this.Message = exception.Message;
        }

        public Exception Exception { get; private set; }
        public string Message { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e);

    /// <summary>
    /// The application; Start does the phone's part at launch.
    /// </summary>
    public class Application
    {
        private static ManualResetEventSlim _runEnded;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        /// <summary>
        /// Builds the XAML file at the ms-appx:/// address (the output folder) onto the component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        public event UnhandledExceptionEventHandler UnhandledException;

        protected virtual void OnLaunched(LaunchActivatedEventArgs args)
        {
        }

        /// <summary>
        /// Ends the app's run.
        /// </summary>
        public void Exit()
        {
            if (_runEnded != null)
            {
                _runEnded.Set();
            }
        }

        /// <summary>
        /// Launches the app with the command-line words as its arguments.
        /// </summary>
        public static void Start(ApplicationInitializationCallback callback)
        {
            Start(callback, string.Join(" ", Environment.GetCommandLineArgs().Skip(1)));
        }

        /// <summary>
        /// Creates the app on the UI thread, calls OnLaunched with the arguments and returns when
        /// the app exits or an exception that it left unhandled ends the run.
        /// </summary>
        public static void Start(ApplicationInitializationCallback callback, string arguments)
        {
            if (!Trace.Listeners.OfType<ConsoleTraceListener>().Any())
            {
                Trace.Listeners.Add(new ConsoleTraceListener());
            }
            var ended = new ManualResetEventSlim();
            _runEnded = ended;
            Window.Current = new Window();
            Windows.Phone.UI.Input.HardwareButtons.Reset();
            CoreApplication.MainView.CoreWindow.Dispatcher.Post(() =>
            {
                callback(new ApplicationInitializationCallbackParams());
                Current.OnLaunched(new LaunchActivatedEventArgs(arguments));
            });
            ended.Wait();
        }

        internal static void OnUnhandledException(Exception exception)
        {
            var app = Current;
            var args = new UnhandledExceptionEventArgs(exception);
            if (app != null && app.UnhandledException != null)
            {
                app.UnhandledException(app, args);
            }
            if (!args.Handled)
            {
                Console.Error.WriteLine("Unhandled exception: " + exception);
                if (app != null)
                {
                    app.Exit();
                }
            }
        }
    }

    public sealed class Window
    {
        private static Window _current = new Window();

        public static Window Current
        {
            get { return _current; }
            internal set { _current = value; }
        }

        public UIElement Content { get; set; }

        /// <summary>
        /// The phone's screen in its current orientation.
        /// </summary>
        public Rect Bounds { get; } = new Rect(0, 0, 400, 640);

        /// <summary>
        /// Activate does nothing here; in the Windows Runtime it shows the window and gives it the
        /// focus.
        /// </summary>
        public void Activate()
        {
        }
    }
}

namespace Windows.ApplicationModel.Activation
{
    public sealed class LaunchActivatedEventArgs
    {
        internal LaunchActivatedEventArgs(string arguments)
        {
            this.Arguments = arguments;
        }

        public string Arguments { get; private set; }
    }
}

namespace Windows.UI.Xaml.Controls
{
    public class Page : UserControl
    {
        private AppBar _bottomAppBar;

        public Frame Frame { get; internal set; }

        /// <summary>
        /// Set once the frame has shown the page (after OnNavigatedTo), as the phone raises Loaded;
        /// the bindings on the page's DataContext connect then. Cleared when the frame leaves the
        /// page (after OnNavigatedFrom), as on Unloaded; its bindings drop their subscriptions then.
        /// </summary>
        internal bool Shown { get; set; }

        internal override bool IsLoaded
        {
            get { return this.Shown; }
        }

        public AppBar BottomAppBar
        {
            get { return _bottomAppBar; }
            set
            {
                _bottomAppBar = value;
                FrameworkElement.SetParent(value, this);
            }
        }

        internal override IEnumerable<object> LogicalChildren
        {
            get { return new object[] { this.Content, _bottomAppBar }; }
        }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }

    /// <summary>
    /// Shows pages: Navigate makes a new page, GoBack makes the previous one again with its
    /// parameter.
    /// </summary>
    public class Frame : ContentControl
    {
        private readonly Stack<KeyValuePair<Type, object>> _backStack = new Stack<KeyValuePair<Type, object>>();
        private KeyValuePair<Type, object> _current;

        public bool CanGoBack
        {
            get { return _backStack.Count > 0; }
        }

        public bool Navigate(Type sourcePageType)
        {
            return this.Navigate(sourcePageType, null);
        }

        public bool Navigate(Type sourcePageType, object parameter)
        {
            if (this.Content != null)
            {
                _backStack.Push(_current);
            }
            this.Show(new KeyValuePair<Type, object>(sourcePageType, parameter), NavigationMode.New);
            return true;
        }

        public void GoBack()
        {
            this.Show(_backStack.Pop(), NavigationMode.Back);
        }

        private void Show(KeyValuePair<Type, object> entry, NavigationMode mode)
        {
            var page = (Page)Activator.CreateInstance(entry.Key);
            page.Frame = this;
            var args = new NavigationEventArgs(mode, entry.Value);
            var old = this.Content as Page;
            if (old != null)
            {
                old.OnNavigatedFrom(args);
                old.Shown = false;
                old.RefreshBindings();
            }
            _current = entry;
            this.Content = page;
            page.OnNavigatedTo(args);
            page.Shown = true;
            page.RefreshBindings();
        }
    }
}

namespace Windows.UI.Xaml.Navigation
{
    public enum NavigationMode
    {
        New = 0,
        Back = 1,
    }

    public sealed class NavigationEventArgs
    {
        internal NavigationEventArgs(NavigationMode navigationMode, object parameter)
        {
            this.NavigationMode = navigationMode;
            this.Parameter = parameter;
        }

        public NavigationMode NavigationMode { get; private set; }
        public object Parameter { get; private set; }
    }
}

namespace Windows.UI.Xaml.Data
{
    public interface ISupportIncrementalLoading
    {
        bool HasMoreItems { get; }

        IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count);
    }

    public struct LoadMoreItemsResult
    {
        public uint Count;
    }
}
