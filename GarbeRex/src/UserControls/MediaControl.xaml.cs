/*
 * Plays a streamed video inside a page and wraps the player with a loading overlay, a resolution
 * picker, a poster image, a tap-to-show control mask and a full-screen toggle. Setting MediaSource
 * closes any open stream, creates a fresh SM.Media stream facade and hands its stream source to
 * the player. State changes from both the facade and the player go through
 * player_CurrentStateChanged, which drives the loading overlay and the system media transport
 * status. The facade and the display request live only between a stream opening and
 * CleanupMediaStream, which the page can also call when it is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.System.Display;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using SM.Media;
using SM.Media.Utility;
using Windows.UI.Xaml.Media;
using System.Threading.Tasks;
using Windows.Media.Core;
using Windows.Media;
using CylaLor;
using GarbeRex.Utils;
using DataModel;
using System.Threading;
using Windows.UI.Xaml.Input;
using Windows.Graphics.Display;
using Windows.Foundation;
using Windows.UI.Core;

namespace GarbeRex.UserControls
{
    public sealed partial class MediaControl : UserControl
    {
        /// <summary>
        /// Only a non-null Uri starts playback, and the callback runs only when the value changes,
        /// so setting the same Uri again does not restart it and setting null leaves the current
        /// stream as it is.
        /// </summary>
        public static readonly DependencyProperty MediaSourceProperty =
            DependencyProperty.Register(
                "MediaSource",
                typeof(Uri),
                typeof(MediaControl),
                new PropertyMetadata(null, OnMediaSourceChanged));

        /// <summary>
        /// With fewer than two entries the resolution picker is hidden; otherwise the list becomes
        /// its items.
        /// </summary>
        public static readonly DependencyProperty SupportedResolutionsProperty =
            DependencyProperty.Register(
                "SupportedResolutions",
                typeof(List<VideoResolution>),
                typeof(MediaControl),
                new PropertyMetadata(null, OnSupportedResolutionsChanged));

        /// <summary>
        /// Kept in step with the picker in both directions; see OnSelectedResolutionChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedResolutionProperty =
            DependencyProperty.Register(
                "SelectedResolution",
                typeof(VideoResolution),
                typeof(MediaControl),
                new PropertyMetadata(null, OnSelectedResolutionChanged));

        /// <summary>
        /// Taken relative to the app package unless it is an absolute URI; null clears the poster.
        /// </summary>
        public static readonly DependencyProperty PosterSourceProperty =
            DependencyProperty.Register(
                "PosterSource",
                typeof(string),
                typeof(MediaControl),
                new PropertyMetadata(null, OnPosterSourceChanged));

        /// <summary>
        /// Defaults to false, so the first change is always to true and HideFullScreen never runs
        /// before ShoFullScreen has saved the layout it restores.
        /// </summary>
        public static readonly DependencyProperty IsFullScreenProperty =
            DependencyProperty.Register(
                "IsFullScreen",
                typeof(Boolean),
                typeof(MediaControl),
                new PropertyMetadata(false, OnIsFullScreenChanged));

        /// <summary>
        /// Created lazily by InitializeMediaStream and set back to null by CleanupMediaStream, so
        /// it is non-null only while a stream is being opened or played.
        /// </summary>
        private IMediaStreamFacade _mediaStreamFacade;
        /// <summary>
        /// Non-null only from MediaOpened until CleanupMediaStream, while the screen is kept on.
        /// </summary>
        private DisplayRequest _displayRequest;

        /// <summary>
        /// The six fields below hold the portrait size and grid placement saved by ShoFullScreen
        /// and put back by HideFullScreen.
        /// </summary>
        private double _widthVer;   //竖屏宽
        private double _heightVer;  //竖屏高
        private int _row;           //竖屏行号
        private int _column;        //竖屏列号
        private int _rowSpan;       //竖屏overSpan
        private int _columnSpan;    //竖屏columnSpan

        /// <summary>
        /// Mirrors whether the loading overlay is shown, so UpdateLoading starts and stops the
        /// storyboard only on real transitions.
        /// </summary>
        private Boolean _isLoading;

        #region Properties
        public Uri MediaSource
        {
            get { return (Uri)GetValue(MediaSourceProperty); }
            set { SetValue(MediaSourceProperty, value); }
        }
        #endregion

        #region Callbacks
        private static void OnMediaSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var newSource = args.NewValue as Uri;
            if (newSource != null)
            {
                var mediaControl = sender as MediaControl;
                mediaControl.MediaSourceChanged(newSource);
            }
        }

        public List<VideoResolution> SupportedResolutions
        {
            get { return (List<VideoResolution>)GetValue(SupportedResolutionsProperty); }
            set { SetValue(SupportedResolutionsProperty, value); }
        }

        private static void OnSupportedResolutionsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var newValue = args.NewValue as List<VideoResolution>;
            if (newValue != null)
            {
                var mediaControl = sender as MediaControl;
                // A list of one resolution, or an empty one, collapses the picker and returns
                // before ItemsSource is set, so the picker keeps its previous items.
                if (newValue.Count < 2)
                {
                    mediaControl.resolutionCombo.Visibility = Visibility.Collapsed;
                    return;
                }
                
                mediaControl.resolutionCombo.Visibility = Visibility.Visible;
                mediaControl.resolutionCombo.ItemsSource = newValue;
            }
        }

        public VideoResolution SelectedResolution
        {
            get { return (VideoResolution)GetValue(SelectedResolutionProperty); }
            set { SetValue(SelectedResolutionProperty, value); }
        }

        private static void OnSelectedResolutionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var newValue = args.NewValue as VideoResolution;
            if (newValue != null)
            {
                var mediaControl = sender as MediaControl;
                // Setting SelectedItem raises resolutionCombo_SelectionChanged, which writes the
                // same object back; the property callback does not fire again for an unchanged
                // value, so the round trip stops there.
                mediaControl.resolutionCombo.SelectedItem = newValue;
            }
        }

        private void resolutionCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added item counts; a selection cleared to nothing leaves
            // SelectedResolution unchanged.
            var selected = e.AddedItems.FirstOrDefault() as VideoResolution;
            if (selected != null)
                SelectedResolution = selected;
        }

        public string PosterSource
        {
            get { return (string)GetValue(PosterSourceProperty); }
            set { SetValue(PosterSourceProperty, value); }
        }

        private static void OnPosterSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var newValue = args.NewValue as string;
            if (newValue != null)
            {
                var mediaControl = sender as MediaControl;
                // An absolute string is taken as it is, a relative one as a path in the app's
                // package. A string that is not a valid URI throws from the Uri constructor here.
                mediaControl.player.PosterSource = new Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri(new Uri("ms-appx:///"), newValue));    
            }
            else
            {
                var mediaControl = sender as MediaControl;
                mediaControl.player.PosterSource = null;
            }
        }

        public Boolean IsFullScreen
        {
            get { return (Boolean)GetValue(IsFullScreenProperty); }
            set { SetValue(IsFullScreenProperty, value); }
        }

        private static void OnIsFullScreenChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue != null)
            {
                var mediaControl = sender as MediaControl;
                mediaControl.IsFullScreenChanged((Boolean)args.NewValue);
            }
        }

        private void IsFullScreenChanged(Boolean newValue)
        {
            if (newValue)
            {
                ShoFullScreen();
            }
            else
            {
                HideFullScreen();
            }
        }

        #endregion

        #region Events
        public event EventHandler<string> MediaLoadCompleted;
        #endregion

        public MediaControl()
        {
            InitializeComponent();
        }

        private void MediaSourceChanged(Uri source)
        {
            // The previous stream is closed first so that the facade is null and
            // InitializeMediaStream builds a new one for this source.
            CleanupMediaStream();
            var playTask = PlayCurrentTrackAsync(source);    
            // The play task is not awaited. TaskCollector keeps track of it, and
            // PlayCurrentTrackAsync handles its own exceptions.
            TaskCollector.Default.Add(playTask, "OnPlay() PlayCurrentTrackAsync");  
        }

        private async Task PlayCurrentTrackAsync(Uri uri)
        {
            // Detaching the old source first keeps the player from showing the previous stream
            // while the new one opens.
            player.Source = null;
            IMediaStreamFacade facade = null;
            try
            {
                InitializeMediaStream();
                // A local copy of the facade lets the catch block tell whether this attempt is
                // still the current one.
                facade = _mediaStreamFacade;
                var mediaSource = await facade.CreateMediaStreamSourceAsync(uri, CancellationToken.None);
                // A null stream source ends the attempt without playing and without reporting a
                // failure.
                if (mediaSource == null)
                {
                    return;
                }
                player.SetMediaStreamSource(mediaSource);
            }
            catch (Exception)
            {
                // A stream that a newer source or leaving the page closed meanwhile fails unseen;
                // the one still wanted fails as playback does.
                if (facade == _mediaStreamFacade)
                {
                    player_MediaFailed(null, null);
                }
                return;
            }
            // Reached only after the stream source has been set without an exception.
            player.Play();
        }

        private void InitializeMediaStream()
        {
            // An existing facade is reused, so a second call before CleanupMediaStream has no
            // effect.
            if (_mediaStreamFacade != null)
            {
                return;
            }
            // This writes the shared static settings object before every facade is created from
            // it.
            MediaStreamFacadeSettings.Parameters.UseHttpConnection = false;
            _mediaStreamFacade = DefaultMediaStreamFacadeParameters.Create(MediaStreamFacadeSettings.Parameters);
            // Unsubscribed in CleanupMediaStream before disposal, so a closed facade stops
            // reaching this control.
            _mediaStreamFacade.StateChange += TsMediaManagerOnStateChange;
        }

        private void TsMediaManagerOnStateChange(object sender, TsMediaManagerStateEventArgs tsMediaManagerStateEventArgs)
        {
            // The player is a UI object, so the handler is queued on this control's dispatcher at
            // low priority rather than run from the facade's event.
            Windows.Foundation.IAsyncAction action = Dispatcher.RunAsync(CoreDispatcherPriority.Low, () =>
            {
                player_CurrentStateChanged(null, null);   
            });
            TaskCollector.Default.Add(action.AsTask(), "TsMediaManagerOnStateChange"); 
        }

        /// <summary>
        /// Serves both the player's own event and the facade, which calls it with null arguments; a
        /// missing player counts as Closed.
        /// </summary>
        private void player_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            var state = player == null ? MediaElementState.Closed : player.CurrentState;
            if (_mediaStreamFacade != null)
            {
                var facadeState = _mediaStreamFacade.State;
                // While the facade is still opening or playing, a Closed player is treated as
                // Opening so the overlay stays up; for example, the facade in Opening with the
                // player Closed shows the loading panel.
                if (state == MediaElementState.Closed)
                {
                    if ((TsMediaManager.MediaState.Playing == facadeState) || (TsMediaManager.MediaState.OpenMedia == facadeState) ||
                        (TsMediaManager.MediaState.Opening == facadeState))
                    {
                        state = MediaElementState.Opening;
                    }
                }
            }

            if (state == MediaElementState.Opening || state == MediaElementState.Buffering)
            {
                UpdateLoading(true);
            }
            else
            {
                Log.Output("--------------\r\nplayer.CurrentState:" + state);
                UpdateLoading(false);
            }

            // Opening and Buffering leave the transport status as it was; the other four states
            // map one to one.
            UpdateState(state);     
        }

        private void UpdateState(MediaElementState state)
        {    
            SystemMediaTransportControls mediaTransport = SystemMediaTransportControls.GetForCurrentView();
            switch (state)
            {
                case MediaElementState.Closed:
                    mediaTransport.PlaybackStatus = MediaPlaybackStatus.Closed;
                    break;
                case MediaElementState.Paused:
                    mediaTransport.PlaybackStatus = MediaPlaybackStatus.Paused;
                    break;
                case MediaElementState.Playing:
                    mediaTransport.PlaybackStatus = MediaPlaybackStatus.Playing;
                    break;
                case MediaElementState.Stopped:
                    mediaTransport.PlaybackStatus = MediaPlaybackStatus.Stopped;
                    break;
                case MediaElementState.Opening:
                case MediaElementState.Buffering:
                    break;

            }
        }

        private void UpdateLoading(Boolean doLoad)
        {
            if (doLoad)
            {
                if (!_isLoading)
                {
                    _isLoading = true;
                    this.loadingPannel.Visibility = Visibility.Visible;
                    // The player ignores taps while loading, so the control mask cannot be toggled
                    // during that time.
                    this.player.IsHitTestVisible = false;
                    this.sb_loading.Begin();
                }
            }
            else
            {
                if (_isLoading)
                {
                    _isLoading = false;
                    this.loadingPannel.Visibility = Visibility.Collapsed;
                    this.player.IsHitTestVisible = true;
                    this.sb_loading.Stop();
                }
            }
           
        }

        private void player_MediaOpened(object sender, RoutedEventArgs e)
        {
            //保持屏幕常亮
            if (_displayRequest == null)
            {
                _displayRequest = new DisplayRequest();
                _displayRequest.RequestActive();
            }

            if (MediaLoadCompleted != null)
            {
                // Raised on every successful open with a fixed string argument.
                MediaLoadCompleted(this, "123");
            }
        }

        /// <summary>
        /// Also called with null arguments from PlayCurrentTrackAsync when opening throws; either
        /// way it shows a toast, hides the overlay and tears the stream down.
        /// </summary>
        private void player_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
           
            ToastHelper.ShowToast("加载节目失败，重进试试吧");
            UpdateLoading(false);
            CleanupMediaStream();
        }

        public void CleanupMediaStream()
        {
            // The player is stopped and detached before the facade closes so that it no longer
            // reads from the stream source being closed.
            player.Stop();
            player.Source = null;
            // The screen may turn off again until the next stream opens.
            if (_displayRequest != null)
            {
                _displayRequest.RequestRelease();
                _displayRequest = null;
            }
            
            if (_mediaStreamFacade == null)
            {
                return;
            }
            _mediaStreamFacade.StateChange -= TsMediaManagerOnStateChange;
            // The close is started but not awaited before the facade is disposed and dropped.
            _mediaStreamFacade.CloseAsync();
            _mediaStreamFacade.DisposeSafe();
            _mediaStreamFacade = null;
        }

        #region ==========显示遮罩==========

        /// <summary>
        /// Each tap on the player flips this flag and runs the matching show or hide storyboard.
        /// </summary>
        private Boolean isShowingMask = false; //正在显示遮罩

        private void player_ManipulationStarting(object sender, ManipulationStartingRoutedEventArgs e)
        {
            if (isShowingMask)
            {
                isShowingMask = false;

                if (resolutionCombo.IsDropDownOpen) //分辨率combo展开时 点击空白处遮罩消失同时分辨率combo折叠
                {
                    resolutionCombo.IsDropDownOpen = false;
                }

                this.sb_hideMask.Begin();

            }
            else//遮罩手动点击显示遮罩
            {
                isShowingMask = true;
                this.sb_showMask.Begin();
                // The timer is created once and reused; it hides the mask three seconds after it
                // is shown.
                if (_timer == null)
                {
                    _timer = new DispatcherTimer();
                    _timer.Interval = TimeSpan.FromSeconds(3);
                    _timer.Tick += _timer_Tick;
                }
                _timer.Start();
            }
        }

        /// <summary>
        /// Stays null until the first time the mask is shown.
        /// </summary>
        private DispatcherTimer _timer;

        private void _timer_Tick(object sender, object e)
        {
            // Stopping at once makes every timer run a single three-second shot.
            _timer.Stop();
            // If a tap already hid the mask, the tick does nothing.
            if (isShowingMask)            
            {
                isShowingMask = false;

                if (resolutionCombo.IsDropDownOpen) 
                {
                    resolutionCombo.IsDropDownOpen = false;
                }
                this.sb_hideMask.Begin();
            }           
        }

        #endregion

        #region ==========全屏相关实现==========

        private void screen_expand_Tapped(object sender, TappedRoutedEventArgs e)
        {
            this.IsFullScreen = true;
        }

        private void screen_collapse_Tapped(object sender, TappedRoutedEventArgs e)
        {
            this.IsFullScreen = false;
        }

        private void ShoFullScreen()
        {
            // Forces landscape while full screen; HideFullScreen switches back to portrait rather
            // than to any earlier preference.
            DisplayInformation.AutoRotationPreferences = Windows.Graphics.Display.DisplayOrientations.Landscape;
            this.screen_expand.Visibility = Visibility.Collapsed;
            this.screen_collapse.Visibility = Visibility.Visible;

            // The current size and grid cell are saved so that HideFullScreen can put the control
            // back exactly.
            _widthVer = this.Width;
            _heightVer = this.Height;
            _row = Grid.GetRow(this);
            _column = Grid.GetColumn(this);
            _rowSpan = Grid.GetRowSpan(this);
            _columnSpan = Grid.GetColumnSpan(this);

            // The window bounds are read once, so the size does not follow later window resizes.
            Rect rect = Window.Current.Bounds;
            this.Height = rect.Height;
            this.Width = rect.Width;

            Grid.SetRow(this, 0);
            Grid.SetColumn(this, 0);
            // Spans larger than the parent grid are clamped to the rows and columns it has, so
            // Int32.MaxValue makes the control cover the whole grid from cell (0, 0).
            Grid.SetRowSpan(this, Int32.MaxValue);
            Grid.SetColumnSpan(this, Int32.MaxValue);
        }

        private void HideFullScreen()
        {
            DisplayInformation.AutoRotationPreferences = Windows.Graphics.Display.DisplayOrientations.Portrait;
            this.screen_collapse.Visibility = Visibility.Collapsed;
            this.screen_expand.Visibility = Visibility.Visible;

            this.Height = _heightVer;
            this.Width = _widthVer;

            Grid.SetRow(this, _row);
            Grid.SetColumn(this, _column);
            Grid.SetRowSpan(this, _rowSpan);
            Grid.SetColumnSpan(this, _columnSpan);
        }
        #endregion
       
        #region ==========订阅==========

        private void heart_subscribed_Tapped(object sender, TappedRoutedEventArgs e)
        {
        }

        private void heart_unsubscribed_Tapped(object sender, TappedRoutedEventArgs e)
        {
            
        }
        #endregion

    }   
}
