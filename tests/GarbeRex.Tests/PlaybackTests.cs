/*
 * Drives the app through AppRun from game 2's live list, tapping rooms to reach PlaybackPage and
 * checking its title, loading mask, MediaControl parts, MediaElement and PlaybackViewModel. The
 * helpers find named XAML parts with FindName, and Playing waits until the player is playing the
 * first segment of a given quality variant, so a test knows which quality is on screen and not
 * just that something plays. The tests cover the quality list and switching it, rooms with one
 * bitrate, rooms that are not live, unknown rooms, an unreachable stream host, overlay masks, full
 * screen, broken streams, and leaving the page with the back button. Several tests leave one page
 * and open another so they can check that only the page on screen keeps reacting to the view
 * model.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DataModel;
using GarbeRex.UserControls;
using GarbeRex.View;
using GarbeRex.ViewModel;
using Windows.ApplicationModel.Core;
using Windows.Foundation;
using Windows.Media;
using Windows.Phone.UI.Input;
using Windows.System.Display;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Xunit;

namespace GarbeRex.Tests
{
    /// <summary>
    /// Watching a room, from a tap on a room of the running app's list of game 2.
    /// </summary>
    public class PlaybackTests
    {
        private static async Task<AppRun> StartAtGame2()
        {
            var app = new AppRun("2");
            // The list counts as loaded once its ItemsSource has become the incremental room
            // collection.
            await app.Until(() => List(app).ItemsSource is IncrementalCollection<RoomBaseInfo>);
            return app;
        }

        private static ListView List(AppRun app)
        {
            return (ListView)((Page)app.Frame.Content).FindName("liveList");
        }

        /// <summary>
        /// Taps the list's room of that id, or, for a room that the list does not hold, an item
        /// of a list that has gone stale.
        /// </summary>
        private static PlaybackPage Open(AppRun app, string roomId)
        {
            return app.Ui(() =>
            {
                var rooms = (IncrementalCollection<RoomBaseInfo>)List(app).ItemsSource;
                // FirstOrDefault yields null for an id the list lacks, and a bare RoomBaseInfo
                // with only that Id is tapped instead; room "9999" reaches the page this way.
                List(app).PerformItemClick(rooms.FirstOrDefault(r => r.Id == roomId) ?? new RoomBaseInfo { Id = roomId });
                // The cast relies on the tap having already navigated by the time PerformItemClick
                // returns.
                return (PlaybackPage)app.Frame.Content;
            });
        }

        private static T Part<T>(FrameworkElement owner, string name)
        {
            return (T)owner.FindName(name);
        }

        private static MediaControl Control(PlaybackPage page)
        {
            return Part<MediaControl>(page, "mediaControl");
        }

        private static MediaElement Player(PlaybackPage page)
        {
            return Part<MediaElement>(Control(page), "player");
        }

        private static PlaybackViewModel ViewModel(PlaybackPage page)
        {
            return (PlaybackViewModel)page.ViewModel;
        }

        private static bool LoadingMask(PlaybackPage page)
        {
            // The loading mask is recognised as a child Grid of the page's root Grid tagged
            // "_loading_grid", so it counts as shown only while that child is present.
            return ((Grid)page.Content).Children.Any(c => (c as Grid)?.Tag as string == "_loading_grid");
        }

        private static Task Playing(AppRun app, PlaybackPage page, string variant)
        {
            // For the variant "v2001_2500000" the first segment must be
            // ".../zqlive/v2001_2500000_0.ts".
            return app.Until(() => Player(page).CurrentState == MediaElementState.Playing
                && Player(page).StreamSource.Segments[0].AbsoluteUri == "http://hls.stream.example/zqlive/" + variant + "_0.ts");
        }

        /// <summary>
        /// Sends the service's requests to the stand-in, and the stream host's to a closed port.
        /// </summary>
        private sealed class StreamHostDown : IWebProxy
        {
            /// <summary>
            /// A fresh free port that nothing listens on, so any request sent there is refused.
            /// </summary>
            private readonly Uri _closed = new Uri("http://127.0.0.1:" + TestSetup.FreePort());

            public ICredentials Credentials { get; set; }

            public Uri GetProxy(Uri destination)
            {
                // Only hosts starting with "hls." are refused, so room info still loads from
                // TestSetup.ServiceUrl while the stream itself cannot be fetched.
                return destination.Host.StartsWith("hls.") ? _closed : new Uri(TestSetup.ServiceUrl);
            }

            public bool IsBypassed(Uri host)
            {
                return false;
            }
        }

        [Fact]
        public async Task OpenAndWatch_QualitiesByBandwidthAndTheHighestPlaying()
        {
            using (var app = await StartAtGame2())
            {
                var maskShown = false;
                IAsyncAction check = null;
                var page = app.Ui(() =>
                {
                    var opened = Open(app, "2001");
                    // Queued on the UI thread behind the mask that the tap queued, so ahead of the
                    // answers that hide it.
                    check = CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => maskShown = LoadingMask(opened));
                    return opened;
                });
                await check.AsTask();
                Assert.True(maskShown);
                Assert.Equal("星际闲聊", app.Ui(() => Part<TextBlock>(page, "txtTitle").Text));

                // The highest bandwidth, 2500000, is expected to start playing without any choice
                // by the user.
                await Playing(app, page, "v2001_2500000");
                var list = ViewModel(page).ResolutionList;
                // The qualities are listed in ascending bandwidth order and named by rank, and the
                // last and highest one is the selected one.
                Assert.Equal(new[] { "标清", "高清", "超清" }, list.Select(r => r.Name));
                Assert.Equal(new[] { 600000, 1200000, 2500000 }, list.Select(r => r.BandWidth));
                Assert.Same(list[2], ViewModel(page).SelectedResolution);
                Assert.Equal(Visibility.Visible, Part<ComboBox>(Control(page), "resolutionCombo").Visibility);
                // Both the page's mask and the system transport controls have to catch up with
                // playback, so this waits instead of asserting once.
                await app.Until(() => !LoadingMask(page) && SystemMediaTransportControls.GetForCurrentView().PlaybackStatus == MediaPlaybackStatus.Playing);
                Assert.Equal("Cici", app.Ui(() => Part<TextBlock>(page, "txtNickName").Text));
            }
        }

        [Fact]
        public async Task OpenRooms_OneBitrateNotLiveUnknownAndStreamHostDown()
        {
            using (var app = await StartAtGame2())
            {
                var page = Open(app, "2002");
                await Playing(app, page, "v2002_800000");
                Assert.Equal(Visibility.Collapsed, Part<ComboBox>(Control(page), "resolutionCombo").Visibility);
                // Back returns to the list, so that the next Open finds the list page in the
                // frame.
                app.Ui(() => HardwareButtons.PerformBackPressed());

                // A room that is not live shows a toast, lifts the mask and never gets a stream
                // source.
                page = Open(app, "2004");
                await app.Toast("主播尚未开播");
                await app.Until(() => !LoadingMask(page));
                Assert.Null(Player(page).StreamSource);
                app.Ui(() => HardwareButtons.PerformBackPressed());

                page = Open(app, "9999");
                await app.Toast("房间不存在");
                await app.Until(() => !LoadingMask(page));
                app.Ui(() => HardwareButtons.PerformBackPressed());

                // Set only after the other rooms, because the proxy applies to the requests made
                // after it is set.
                WebRequest.DefaultWebProxy = new StreamHostDown();
                page = Open(app, "2001");
                await app.Toast("加载节目失败，重进试试吧");
                // The room info still arrives through the proxy, so the page shows the host's
                // details even though the stream failed.
                await app.Until(() => !LoadingMask(page) && ViewModel(page).RoomInfo.NickName == "Cici");
            }
        }

        [Fact]
        public async Task ChangeQuality_ComboReachesTheViewModelAndPlaysThatVariant()
        {
            using (var app = await StartAtGame2())
            {
                var page = Open(app, "2001");
                await Playing(app, page, "v2001_2500000");
                // Index 0 is the lowest bandwidth, because the list is in ascending order.
                var lowest = ViewModel(page).ResolutionList[0];

                // Choosing in the combo box alone must update the view model at once, since the
                // next line checks it without waiting.
                app.Ui(() => Part<ComboBox>(Control(page), "resolutionCombo").SelectedItem = lowest);

                Assert.Same(lowest, ViewModel(page).SelectedResolution);
                await Playing(app, page, "v2001_600000");
            }
        }

        [Fact]
        public async Task Overlay_TouchesToggleTheMasksWhichHideAfterThreeSeconds_LoadingWhileOpening()
        {
            using (var app = await StartAtGame2())
            {
                var loadingWhileOpening = false;
                var page = app.Ui(() =>
                {
                    var opened = Open(app, "2001");
                    // Attached before playback starts, so the handler sees the Opening state and
                    // records whether the loading panel was shown at that moment.
                    Player(opened).CurrentStateChanged += (s, e) =>
                    {
                        if (Player(opened).CurrentState == MediaElementState.Opening)
                            loadingWhileOpening = Part<StackPanel>(Control(opened), "loadingPannel").Visibility == Visibility.Visible;
                    };
                    return opened;
                });
                await Playing(app, page, "v2001_2500000");
                Assert.True(loadingWhileOpening);
                Assert.Equal(Visibility.Collapsed, Part<StackPanel>(Control(page), "loadingPannel").Visibility);
                Func<Visibility[]> masks = () => new[] { Part<Grid>(Control(page), "maskTop").Visibility, Part<Grid>(Control(page), "maskBottom").Visibility };

                // Each touch toggles both masks: the first shows them and the second hides them
                // again.
                app.Ui(() => Player(page).PerformManipulationStarting());
                Assert.Equal(new[] { Visibility.Visible, Visibility.Visible }, app.Ui(masks));
                app.Ui(() => Player(page).PerformManipulationStarting());
                Assert.Equal(new[] { Visibility.Collapsed, Visibility.Collapsed }, app.Ui(masks));

                // A third touch shows the masks again; at 1.5 s they are still shown, and the
                // final wait expects them to hide on their own shortly after.
                app.Ui(() => Player(page).PerformManipulationStarting());
                await Task.Delay(1500);
                Assert.Equal(Visibility.Visible, app.Ui(masks)[0]);
                await app.Until(() => masks().All(v => v == Visibility.Collapsed), 3);
            }
        }

        [Fact]
        public async Task FullScreen_ExpandFillsTheWindowAndCollapseRestores()
        {
            using (var app = await StartAtGame2())
            {
                var page = Open(app, "2001");
                await Playing(app, page, "v2001_2500000");
                var control = Control(page);

                // The touch first shows the overlay, which makes the expand button available to
                // tap.
                app.Ui(() => { Player(page).PerformManipulationStarting(); Part<Image>(control, "screen_expand").PerformTap(); });
                Assert.Equal(new[] { Window.Current.Bounds.Width, Window.Current.Bounds.Height }, new[] { control.Width, control.Height });
                // A row span of int.MaxValue lets the control cover every row of its grid.
                Assert.Equal(int.MaxValue, Grid.GetRowSpan(control));

                app.Ui(() => Part<Image>(control, "screen_collapse").PerformTap());
                // Collapsing restores the fixed height of 240, an automatic width (NaN) and a
                // single row.
                Assert.Equal(240, control.Height);
                Assert.True(double.IsNaN(control.Width));
                Assert.Equal(1, Grid.GetRowSpan(control));
                Assert.False(control.IsFullScreen);
            }
        }

        [Fact]
        public async Task StreamWithNoMediaOrNoPlaylist_FailsWithToastAndCleanup()
        {
            using (var app = await StartAtGame2())
            {
                // A page is played and then left first, so that afterwards there is a page that
                // must no longer react.
                var left = Open(app, "2002");
                await Playing(app, left, "v2002_800000");
                app.Ui(() => HardwareButtons.PerformBackPressed());
                var page = Open(app, "2003");

                await app.Toast("加载节目失败，重进试试吧");
                await app.Until(() => Player(page).CurrentState == MediaElementState.Closed && Player(page).StreamSource == null);
                Assert.Equal(Visibility.Collapsed, Part<StackPanel>(Control(page), "loadingPannel").Visibility);
                // The page left before no longer follows the view model: only the shown page toasts.
                await Task.Delay(300);
                // Splitting on the toast text gives one more piece than there are toasts, so after
                // Skip(1) a single piece means exactly one toast.
                Assert.Single(app.Output.Split("Toast: 加载节目失败").Skip(1));

                // A quality whose playlist is gone fails the same way.
                app.Ui(() => HardwareButtons.PerformBackPressed());
                page = Open(app, "2001");
                await Playing(app, page, "v2001_2500000");
                // A quality whose playlist the stream host does not serve, set straight on the
                // view model.
                app.Ui(() => ViewModel(page).SelectedResolution = new VideoResolution { Uri = new Uri("http://hls.stream.example/zqlive/v2001_1.m3u8") });
                // Three pieces means two toasts in all: the one from room 2003 and the one from
                // this quality.
                await app.Until(() => app.Output.Split("Toast: 加载节目失败").Length == 3 && Player(page).CurrentState == MediaElementState.Closed);
                Assert.Equal(Visibility.Collapsed, Part<StackPanel>(Control(page), "loadingPannel").Visibility);
            }
        }

        [Fact]
        public async Task Back_FromPlaybackStopsThePlayer()
        {
            using (var app = await StartAtGame2())
            {
                var page = Open(app, "2001");
                await Playing(app, page, "v2001_2500000");
                // The active display-request count while playing; back must lower it by one, and
                // playing again must restore it.
                var screenKeptOn = DisplayRequest.Active;

                app.Ui(() => HardwareButtons.PerformBackPressed());

                Assert.IsType<GameLivePage>(app.Page);
                Assert.Equal(MediaElementState.Closed, Player(page).CurrentState);
                Assert.Equal(screenKeptOn - 1, DisplayRequest.Active);
                await app.Until(() => SystemMediaTransportControls.GetForCurrentView().PlaybackStatus == MediaPlaybackStatus.Closed);

                // The page left no longer follows the view model: only the shown page plays.
                await Playing(app, Open(app, "2002"), "v2002_800000");
                // The page left earlier stays closed while the new page plays.
                Assert.Equal(MediaElementState.Closed, app.Ui(() => Player(page).CurrentState));
                Assert.Equal(screenKeptOn, DisplayRequest.Active);
            }
        }
    }
}
