/*
 * Parses sample server JSON into the DataModel response types through JsonHelper. It checks the
 * values the models derive: counts formatted in 万, avatar URLs with "-big", and gender shown as
 * Visibility. It also checks that flashvars are Base64-decoded into the log, that JSON keys follow
 * each type's data member names, and that PropertyChanged is raised on the UI thread.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CylaLor;
using DataModel;
using DataModel.ResponseModel;
using Windows.ApplicationModel.Core;
using Windows.UI.Xaml;
using Xunit;

namespace GarbeRex.Tests
{
    public class DataModelTests
    {
        /// <summary>
        /// The text is encoded as UTF-8 before Base64, so the non-ASCII "中" survives the decoding
        /// that the model writes to the log.
        /// </summary>
        private static string B64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void LiveList_RoomsWithCountsAvatarsAndGender()
        {
            var res = JsonHelper.Deserialize<Res_LiveList>(@"{""code"":0,""message"":"""",""data"":{""ctn"":2,""rooms"":[
                {""id"":""1"",""nickName"":""Ann"",""title"":""t1"",""online"":""9999"",""avatar"":""a1"",""gender"":""1"",""status"":""2""},
                {""id"":""2"",""nickName"":""Bob"",""title"":""t2"",""online"":""12345"",""avatar"":""a2"",""gender"":""0""}]}}");

            Assert.Equal(0, res.Code);
            Assert.Equal(2, res.Data.Ctn);
            var ann = res.Data.Rooms[0];
            var bob = res.Data.Rooms[1];
            Assert.Equal("Ann", ann.NickName);
            Assert.Equal("t1", ann.Title);
            Assert.Equal("9999", ann.Online);
            // 9999 stays as it is, while 12345 becomes 12345 / 10000 = 1.2345, shown with two
            // decimals as "1.23万".
            Assert.Equal("1.23万", bob.Online);
            // The model appends "-big" to the avatar from the JSON.
            Assert.Equal("a1-big", ann.Avatar);
            // Gender "1" shows the girl icon and "0" shows the boy icon; each icon is Collapsed
            // when the other is Visible.
            Assert.Equal(Visibility.Visible, ann.GirlVisibility);
            Assert.Equal(Visibility.Collapsed, ann.BoyVisibility);
            Assert.Equal(Visibility.Visible, bob.BoyVisibility);
            Assert.Equal(Visibility.Collapsed, bob.GirlVisibility);
        }

        [Fact]
        public void RoomInfo_DetailWithFlashvarsDecodedInTheLog()
        {
            var res = JsonHelper.Deserialize<Res_RoomInfo>(@"{""code"":0,""data"":{""id"":""7"",""status"":""2"",""videoId"":""v7"",""follows"":""150000"",
                ""permission"":{""shift"":true},""anchorAttr"":{""hots"":{""level"":""3""}},
                ""flashvars"":{""VideoId"":""v7"",""VideoLevels"":""" + B64("levels-中") + @""",""Cdns"":""" + B64("cdn-list") + @"""}}}");

            var room = res.Data;
            Assert.Equal("2", room.Status);
            // 150000 / 10000 gives "15.00万"; the two decimals are kept even when they are zero.
            Assert.Equal("15.00万", room.Follows);
            Assert.True(room.Permission.Shift);
            Assert.Equal("3", room.AnchorAttr.hots.Level);
            Assert.Equal("v7", room.Flashvars.VideoId);
            // VideoLevels stays Base64 in the model. Only the log line in TestSetup.OutputText
            // holds the decoded text.
            Assert.Equal(B64("levels-中"), room.Flashvars.VideoLevels);
            Assert.Contains("VideoLevels: levels-中", TestSetup.OutputText);
            Assert.Contains("Cdns: cdn-list", TestSetup.OutputText);
        }

        [Fact]
        public void SearchAndRecommendAndGameList_KeysByDataMemberNames()
        {
            var rooms = JsonHelper.Deserialize<Res_SearchRoom>(@"{""cnt"":5,""data"":[{""id"":""1""}]}");
            var anchors = JsonHelper.Deserialize<Res_SearchAnchor>(@"{""cnt"":3,""data"":[{""nickname"":""Ann"",""avatar"":""p"",""docTag"":{""online"":""20000""}}]}");
            var recommend = JsonHelper.Deserialize<Res_Recommend>(@"{""data"":[{""title"":""hot"",""lists"":[{""id"":""9""}],""anchors"":[{""nickname"":""Cy""}]}]}");
            // This response uses capitalized keys while the others use lower case, because each
            // type is read by its own data member names.
            var games = JsonHelper.Deserialize<Res_GameList>(@"{""Data"":{""Cnt"":1,""Games"":[{""Id"":""g1"",""Name"":""Game""}]}}");

            Assert.Equal(5, rooms.Cnt);
            Assert.Equal("1", rooms.Data[0].Id);
            Assert.Equal(3, anchors.Cnt);
            Assert.Equal("Ann", anchors.Data[0].NickName);
            Assert.Equal("p-big", anchors.Data[0].Avatar);
            // The anchor's docTag "online" value surfaces as Follows, so 20000 becomes "2.00万".
            Assert.Equal("2.00万", anchors.Data[0].DocTag.Follows);
            Assert.Equal("hot", recommend.Data[0].Title);
            Assert.Equal("9", recommend.Data[0].Lists[0].Id);
            Assert.Equal("Cy", recommend.Data[0].Anchors[0].NickName);
            Assert.Equal("Game", games.Data.Games.Single().Name);
        }

        [Fact]
        public async Task PropertyChanged_ArrivesOnTheUiThread()
        {
            var room = new RoomBaseInfo();
            var onUiThread = new TaskCompletionSource<bool>();
            // TrySetResult keeps only the first event. It is true only if that event is for Title
            // and runs on the main view's dispatcher thread.
            room.PropertyChanged += (s, e) => onUiThread.TrySetResult(e.PropertyName == "Title" && CoreApplication.MainView.CoreWindow.Dispatcher.HasThreadAccess);

            room.Title = "new";

            // The 5-second limit makes the test fail rather than hang if the event is never
            // raised.
            Assert.True(await onUiThread.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        }
    }
}
