// Stand-in for the Windows Runtime: animations, the dispatcher timer and the media element of its
// XAML framework, and the phone's services that the app calls: status bar, back key, mail,
// launcher, store, display and media transport. They hold what is set; mail and launcher write
// what would open to the console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.Foundation;
using Windows.Media.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml
{
    /// <summary>
    /// Ticks on the UI thread each Interval while started.
    /// </summary>
    public class DispatcherTimer
    {
        private Timer _timer;
        private int _generation;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }

        public event EventHandler<object> Tick;

        public void Start()
        {
            this.Stop();
            this.IsEnabled = true;
            var generation = _generation;
            var dispatcher = CoreApplication.MainView.CoreWindow.Dispatcher;
            _timer = new Timer(state => dispatcher.Post(() =>
            {
                if (this.IsEnabled && generation == _generation && this.Tick != null)
                {
                    this.Tick(this, null);
                }
            }), null, this.Interval, this.Interval);
        }

        public void Stop()
        {
            this.IsEnabled = false;
            _generation++;
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }
    }
}

namespace Windows.UI.Xaml.Media
{
    public enum MediaElementState
    {
        Closed = 0,
        Opening = 1,
        Buffering = 2,
        Playing = 3,
        Paused = 4,
        Stopped = 5,
    }
}

namespace Windows.UI.Xaml.Controls
{
    /// <summary>
    /// Plays a media stream source: Opening when set, then on Play MediaOpened and Playing, or
    /// MediaFailed when the source holds no media. Its events come on the UI thread.
    /// </summary>
    public sealed class MediaElement : FrameworkElement
    {
        private Uri _source;

        public Stretch Stretch { get; set; }
        public ImageSource PosterSource { get; set; }
        public MediaElementState CurrentState { get; private set; }
        internal MediaStreamSource StreamSource { get; private set; }

        public event RoutedEventHandler MediaOpened;
        public event ExceptionRoutedEventHandler MediaFailed;
        public event RoutedEventHandler CurrentStateChanged;

        /// <summary>
        /// Null closes what was open.
        /// </summary>
        public Uri Source
        {
            get { return _source; }
            // Setting a non-null Source here only stores the address and opens nothing, and the
            // state is not changed; the Windows Runtime's MediaElement starts opening the media at
            // that address.
            set
            {
                _source = value;
                if (value == null)
                {
                    this.StreamSource = null;
                    this.SetState(MediaElementState.Closed);
                }
            }
        }

        public void SetMediaStreamSource(MediaStreamSource source)
        {
            this.StreamSource = source;
            this.SetState(MediaElementState.Opening);
        }

        public void Play()
        {
            var source = this.StreamSource;
            if (source == null)
            {
                return;
            }
            this.Dispatcher.Post(() =>
            {
                if (this.StreamSource != source)
                {
                    return;
                }
                if (source.Segments.Count == 0)
                {
                    this.StreamSource = null;
                    this.SetState(MediaElementState.Closed);
                    if (this.MediaFailed != null)
                    {
                        this.MediaFailed(this, new ExceptionRoutedEventArgs());
                    }
                    return;
                }
                if (this.MediaOpened != null)
                {
                    this.MediaOpened(this, new RoutedEventArgs());
                }
                this.SetState(MediaElementState.Playing);
            });
        }

        public void Stop()
        {
            if (this.CurrentState != MediaElementState.Closed)
            {
                this.SetState(MediaElementState.Stopped);
            }
        }

        private void SetState(MediaElementState state)
        {
            if (this.CurrentState != state)
            {
                this.CurrentState = state;
                this.Dispatcher.Post(() =>
                {
                    if (this.CurrentStateChanged != null)
                    {
                        this.CurrentStateChanged(this, new RoutedEventArgs());
                    }
                });
            }
        }
    }
}

namespace Windows.UI.Xaml.Media.Animation
{
    public class Timeline : DependencyObject
    {
        public string BeginTime { get; set; }
        public string Duration { get; set; }
        public bool AutoReverse { get; set; }
        public string RepeatBehavior { get; set; }
    }

    /// <summary>
    /// Begin sets each discrete key frame's value on the named target's property; other animations
    /// only run and stop.
    /// </summary>
    [ContentProperty(Name = "Children")]
    public sealed class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(string), typeof(Storyboard), null);

        internal Dictionary<string, object> NameScope;

        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTargetName(Timeline element, string name)
        {
            element.SetValue(TargetNameProperty, name);
        }

        public static void SetTargetProperty(Timeline element, string path)
        {
            element.SetValue(TargetPropertyProperty, path);
        }

        /// <summary>
        /// Begin sets every discrete key frame's value at once, in list order, so the last frame's
        /// value is what stays; KeyTime, BeginTime, Duration and repeats are not used, and
        /// DoubleAnimation children change nothing. In the Windows Runtime, Begin returns at once
        /// and the storyboard then animates its targets over time.
        /// </summary>
        public void Begin()
        {
            foreach (var animation in this.Children.OfType<ObjectAnimationUsingKeyFrames>())
            {
                var target = this.NameScope[(string)animation.GetValue(TargetNameProperty)];
                var property = target.GetType().GetProperty((string)animation.GetValue(TargetPropertyProperty));
                foreach (var frame in animation.KeyFrames)
                {
                    var text = frame.Value as string;
                    property.SetValue(target, text != null ? XamlLoader.Convert(text, property.PropertyType) : frame.Value);
                }
            }
        }

        /// <summary>
        /// Stop does nothing here, so the values that Begin set stay in place; in the Windows
        /// Runtime, stopping a storyboard returns the animated properties to the values they had
        /// before it ran.
        /// </summary>
        public void Stop()
        {
        }
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }

    [ContentProperty(Name = "KeyFrames")]
    public sealed class ObjectAnimationUsingKeyFrames : Timeline
    {
        public List<ObjectKeyFrame> KeyFrames { get; } = new List<ObjectKeyFrame>();
    }

    public class ObjectKeyFrame : DependencyObject
    {
        public string KeyTime { get; set; }
        public object Value { get; set; }
    }

    public sealed class DiscreteObjectKeyFrame : ObjectKeyFrame
    {
    }
}

namespace Windows.Media.Core
{
    /// <summary>
    /// A stream source: here the media segments of the playlist it was made from.
    /// </summary>
    public sealed class MediaStreamSource
    {
        public MediaStreamSource(IReadOnlyList<Uri> segments)
        {
            this.Segments = segments;
        }

        public IReadOnlyList<Uri> Segments { get; private set; }
    }
}

namespace Windows.Media
{
    public enum MediaPlaybackStatus
    {
        Closed = 0,
        Stopped = 2,
        Playing = 3,
        Paused = 4,
    }

    public sealed class SystemMediaTransportControls
    {
        private static readonly SystemMediaTransportControls _current = new SystemMediaTransportControls();

        public static SystemMediaTransportControls GetForCurrentView()
        {
            return _current;
        }

        public MediaPlaybackStatus PlaybackStatus { get; set; }
    }
}

namespace Windows.UI.ViewManagement
{
    public sealed class StatusBar
    {
        private static readonly StatusBar _current = new StatusBar();

        public static StatusBar GetForCurrentView()
        {
            return _current;
        }

        public StatusBarProgressIndicator ProgressIndicator { get; } = new StatusBarProgressIndicator();
        /// <summary>
        /// ShowAsync and HideAsync change nothing here and complete at once; the Windows Runtime
        /// shows or hides the phone's status bar.
        /// </summary>
        public IAsyncAction ShowAsync()
        {
            return new TaskAsyncAction(Task.CompletedTask);
        }

        public IAsyncAction HideAsync()
        {
            return new TaskAsyncAction(Task.CompletedTask);
        }
    }

    public sealed class StatusBarProgressIndicator
    {
        public string Text { get; set; }
        /// <summary>
        /// The progress indicator is never shown or hidden here, and Text is only stored; on the
        /// phone these calls show or hide the indicator in the status bar.
        /// </summary>
        public IAsyncAction ShowAsync()
        {
            return new TaskAsyncAction(Task.CompletedTask);
        }

        public IAsyncAction HideAsync()
        {
            return new TaskAsyncAction(Task.CompletedTask);
        }
    }
}

namespace Windows.Phone.UI.Input
{
    public sealed class BackPressedEventArgs
    {
        public bool Handled { get; set; }
    }

    public static class HardwareButtons
    {
        public static event EventHandler<BackPressedEventArgs> BackPressed;

        /// <summary>
        /// Host: a press on the back key; tells whether the app handled it.
        /// </summary>
        public static bool PerformBackPressed()
        {
            var args = new BackPressedEventArgs();
            if (BackPressed != null)
            {
                BackPressed(null, args);
            }
            return args.Handled;
        }

        /// <summary>
        /// A new run of the app starts with no handlers.
        /// </summary>
        internal static void Reset()
        {
            BackPressed = null;
        }
    }
}

namespace Windows.ApplicationModel.Email
{
    public sealed class EmailRecipient
    {
        public string Name { get; set; }
        public string Address { get; set; }
    }

    public sealed class EmailMessage
    {
        public string Subject { get; set; }
        public IList<EmailRecipient> To { get; } = new List<EmailRecipient>();
    }

    /// <summary>
    /// Stands for the phone's mail app: writes the compose window's recipients and subject.
    /// </summary>
    public static class EmailManager
    {
        public static IAsyncAction ShowComposeNewEmailAsync(EmailMessage message)
        {
            var to = string.Join(", ", message.To.Select(r => r.Name + " <" + r.Address + ">"));
            Console.WriteLine("Email: to " + to + "; subject: " + message.Subject);
            return new TaskAsyncAction(Task.CompletedTask);
        }
    }
}

namespace Windows.System
{
    /// <summary>
    /// Stands for the phone's launcher: writes the URI that would open.
    /// </summary>
    public static class Launcher
    {
        /// <summary>
        /// The result is always true here, since nothing is launched; the Windows Runtime gives
        /// true only when an app was opened for the address.
        /// </summary>
        public static IAsyncOperation<bool> LaunchUriAsync(Uri uri)
        {
            Console.WriteLine("Launch: " + uri.OriginalString);
            return new TaskAsyncOperation<bool>(Task.FromResult(true));
        }
    }
}

namespace Windows.System.Display
{
    /// <summary>
    /// The screen stays on while any request is active; Active counts the active requests.
    /// </summary>
    public sealed class DisplayRequest
    {
        public static int Active { get; private set; }

        public void RequestActive()
        {
            Active++;
        }

        public void RequestRelease()
        {
            Active--;
        }
    }
}

namespace Windows.ApplicationModel.Store
{
    public static class CurrentApp
    {
        /// <summary>
        /// The app's id in the store; a fixed id here.
        /// </summary>
        public static Guid AppId
        {
            get { return new Guid("0f3b9a4e-5c1d-4e7a-9b2f-6d8c1a2e3f40"); }
        }
    }
}

namespace Windows.Graphics.Display
{
    [Flags]
    public enum DisplayOrientations
    {
        None = 0,
        Landscape = 1,
        Portrait = 2,
    }

    public static class DisplayInformation
    {
        public static DisplayOrientations AutoRotationPreferences { get; set; }
    }
}
