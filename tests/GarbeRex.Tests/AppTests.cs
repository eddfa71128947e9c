/*
 * Runs the whole app through AppRun and checks what a user would see. The app is started with an
 * argument and, in one case, a server address. Each test waits on the UI thread, through app.Ui
 * and app.Until, for the live list to fill, then drives buttons and the hardware back key. It
 * checks paging, refresh, toasts, navigation to About and back, the logging of an unhandled
 * exception, and settings saved to local storage.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CylaLor;
using DataModel;
using GarbeRex.Utils;
using GarbeRex.View;
using Windows.ApplicationModel.Core;
using Windows.Phone.UI.Input;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace GarbeRex.Tests
{
    public class AppTests
    {
        /// <summary>
        /// Controls may only be touched on the UI thread, so the lookup runs through app.Ui. The
        /// list is found by its x:Name in the page that the frame currently shows.
        /// </summary>
        private static ListView LiveList(AppRun app)
        {
            return app.Ui(() => (ListView)((Page)app.Frame.Content).FindName("liveList"));
        }

        private static IncrementalCollection<RoomBaseInfo> Rooms(AppRun app)
        {
            // The `as` cast gives null until the list gets its IncrementalCollection, which is why
            // the waits below use `?.Count`.
            return app.Ui(() => LiveList(app).ItemsSource as IncrementalCollection<RoomBaseInfo>);
        }

        [Fact]
        public async Task Start_ShowsTheFirstPageOfTheGamesLives()
        {
            using (var app = new AppRun("1"))
            {
                // 20 rooms is the size of the first page. HasMoreItems stays true after it,
                // because the second page is still to come.
                await app.Until(() => Rooms(app)?.Count == 20);

                var page = Assert.IsType<GameLivePage>(app.Page);
                var locator = (ViewModel.ViewModelLocator)Application.Current.Resources["Locator"];
                Assert.Same(locator.GameLive, page.ViewModel);
                var rooms = Rooms(app);
                Assert.Equal("1001", rooms[0].Id);
                Assert.Equal("1.88万", rooms[1].Online);
                Assert.True(rooms.HasMoreItems);
            }
        }

        [Fact]
        public async Task Browse_NextPageEndsLoading()
        {
            using (var app = new AppRun("1"))
            {
                await app.Until(() => Rooms(app)?.Count == 20);

                // The second page holds only 5 rooms, 1021 to 1025, which makes 25 in all. A page
                // shorter than the 20 asked for ends loading, so HasMoreItems becomes false.
                var result = await app.Ui(() => Rooms(app).LoadMoreItemsAsync(20).AsTask());

                Assert.Equal(5u, result.Count);
                Assert.Equal("1025", Rooms(app).Last().Id);
                Assert.False(Rooms(app).HasMoreItems);
            }
        }

        [Fact]
        public async Task Browse_NoLivesAndNoServiceAreToasted()
        {
            using (var app = new AppRun("3"))
            {
                await app.Toast("没有发现对应的直播");
            }
            // The second run points the app at a local port from TestSetup.FreePort, where the
            // request is expected to fail. The list then never gets a collection, so Rooms stays
            // null.
            using (var app = new AppRun("1", "http://127.0.0.1:" + TestSetup.FreePort()))
            {
                await app.Toast("网络异常，请稍后重试");
                Assert.Null(Rooms(app));
            }
        }

        [Fact]
        public async Task Refresh_LoadsThePageOneAgainInPlace()
        {
            using (var app = new AppRun("1"))
            {
                await app.Until(() => Rooms(app)?.Count == 20);
                await app.Ui(() => Rooms(app).LoadMoreItemsAsync(20).AsTask());
                // The collection is captured before the refresh, so Assert.Same shows that the
                // same instance was cleared and refilled. It ends with 20 rooms and more to load,
                // not the 25 it held before.
                var rooms = Rooms(app);

                app.Ui(() => ((AppBarButton)((Page)app.Frame.Content).FindName("btnRefresh")).PerformClick());

                await app.Until(() => rooms.Count == 20 && rooms.HasMoreItems);
                Assert.Same(rooms, Rooms(app));
                Assert.Equal("1001", rooms[0].Id);
            }
        }

        [Fact]
        public async Task BackAndAbout_ReachAboutThenReturnWithTheListKeptThenExit()
        {
            using (var app = new AppRun("1"))
            {
                await app.Until(() => Rooms(app)?.Count == 20);
                var rooms = Rooms(app);
                app.Ui(() => ((AppBarButton)((Page)app.Frame.Content).FindName("btnAbout")).PerformClick());
                var about = Assert.IsType<AboutPage>(app.Page);

                app.Ui(() => ((Button)about.FindName("btnMail")).PerformClick());
                app.Ui(() => ((Button)about.FindName("btnReview")).PerformClick());
                // Waiting for the "Launch: " line, which the review button writes, ensures both
                // clicks have been handled before Output is checked.
                await app.Until(() => app.Output.Contains("Launch: "));
                Assert.Contains("Email: to 示例工作室 <feedback@studio.example>; subject: 战旗客户端用户反馈", app.Output);
                Assert.Contains("Launch: ms-windows-store:reviewapp?appid=" + Windows.ApplicationModel.Store.CurrentApp.AppId, app.Output);

                // A back press on About is handled, so it returns true. It goes back to the live
                // page without reloading, which is why the same collection is still its source.
                Assert.True(app.Ui(() => HardwareButtons.PerformBackPressed()));
                Assert.IsType<GameLivePage>(app.Page);
                Assert.Same(rooms, Rooms(app));

                // A back press on the first page ends the app, and Ended is awaited for up to 5
                // seconds.
                app.Ui(() => HardwareButtons.PerformBackPressed());
                Assert.True(app.Ended.Wait(TimeSpan.FromSeconds(5)));
            }
        }

        [Fact]
        public async Task UnhandledException_IsLoggedAndFlagged()
        {
            // The log is cleared first, so the check after disposal sees only this run's entry.
            Log.CleanExceptionLog();
            using (var app = new AppRun("1"))
            {
                // The exception is thrown inside a dispatcher callback, not in the test. Handling
                // it is expected to end the app, write the message to the exception log and set
                // IsExceptionHappened.
                CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => { throw new InvalidOperationException("boom on the UI thread"); });

                Assert.True(app.Ended.Wait(TimeSpan.FromSeconds(5)));
            }
            Assert.Contains("boom on the UI thread", Log.ReadExceptionLog());
            Assert.True(SessionManager.IsExceptionHappened);
        }

        [Fact]
        public void SessionManager_ValuesSurviveARestart()
        {
            SessionManager.IsLogin = true;
            SessionManager.Token = "token-1";

            // The settings as the next start reads them back from local storage.
            var settings = Windows.Storage.ApplicationDataContainer.Load(Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, "settings.json"));

            // The values are stored under underscore-prefixed keys, and IsLogin keeps its boolean
            // type after the round trip through the file.
            Assert.Equal(true, settings.Values["_isLogin"]);
            Assert.Equal("token-1", settings.Values["_token"]);
        }
    }
}
