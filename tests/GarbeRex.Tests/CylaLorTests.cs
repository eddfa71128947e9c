/*
 * Tests the CylaLor helpers one at a time, outside a running app. They cover file writes under
 * LocalFolder, settings pairs in the root and in named containers, the exception log, JSON round
 * trips, IncrementalCollection calling its loader, and NavigationHelper both before and after a
 * Frame exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CylaLor;
using DataModel;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Xunit;

namespace GarbeRex.Tests
{
    public class CylaLorTests
    {
        private static string Root
        {
            get { return ApplicationData.Current.LocalFolder.Path; }
        }

        [Fact]
        public async Task FileUtil_WritesAppendsReadsAndDeletes()
        {
            await FileUtil.WriteFileAsync("notes/a.txt", "long first text");
            // The second, shorter write must replace the whole file. Reading back "short" shows
            // that no tail of the longer first text is left behind.
            await FileUtil.WriteFileAsync("notes/a.txt", "short");
            Assert.Equal("short", await FileUtil.ReadFileAsync("notes/a.txt"));

            await FileUtil.AppendFileAsync("notes/a.txt", "+more");
            Assert.Equal("short+more", await FileUtil.ReadFileAsync("notes/a.txt"));

            // A missing file reads as null rather than throwing.
            Assert.Null(await FileUtil.ReadFileAsync("notes/missing.txt"));

            // A path with no folder part leaves no file at the root of LocalFolder.
            await FileUtil.WriteFileAsync("bare.txt", "x");
            Assert.False(File.Exists(Path.Combine(Root, "bare.txt")));

            await FileUtil.WriteFileAsync("notes/b.txt", "b");
            await FileUtil.DeleteFileAsync("notes/a.txt");
            Assert.Null(await FileUtil.ReadFileAsync("notes/a.txt"));
            Assert.Equal("b", await FileUtil.ReadFileAsync("notes/b.txt"));

            // Given a file path, DeleteFolderAsync removes the folder that holds it, here "notes",
            // together with everything inside.
            await FileUtil.DeleteFolderAsync("notes/b.txt");
            Assert.False(Directory.Exists(Path.Combine(Root, "notes")));
        }

        [Fact]
        public void FileUtil_SettingsPairsInRootAndContainer()
        {
            FileUtil.SetSettingsPair("count", 3);
            // Setting a key again replaces its value. Keys in the "box" container are kept apart
            // from root keys, so asking for a key in the wrong place throws KeyNotFoundException.
            FileUtil.SetSettingsPair("count", 4);
            FileUtil.SetSettingsPair("name", "box value", "box");

            Assert.Equal(4, FileUtil.GetSettingsValue("count"));
            Assert.Equal("box value", FileUtil.GetSettingsValue("name", "box"));
            Assert.True(FileUtil.IsPairExist("name", "box"));
            Assert.False(FileUtil.IsPairExist("name"));
            Assert.Throws<KeyNotFoundException>(() => FileUtil.GetSettingsValue("name"));
            Assert.Throws<KeyNotFoundException>(() => FileUtil.GetSettingsValue("count", "box"));
        }

        [Fact]
        public void Log_ExceptionLogReadBackThenCleaned()
        {
            Log.CleanExceptionLog();
            Log.LogExceptionInFile("first failure");
            Log.LogExceptionInFile("second failure");

            // Entries are separated by CRLF. Each line ends with "] " and the message after a
            // bracketed prefix.
            var lines = Log.ReadExceptionLog().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("] first failure", lines[0]);
            Assert.EndsWith("] second failure", lines[1]);

            Log.CleanExceptionLog();
            Assert.Equal("", Log.ReadExceptionLog());
        }

        [Fact]
        public void JsonHelper_RoundTripAndBadInput()
        {
            var text = JsonHelper.Serialize(new Dictionary<string, int> { { "a", 1 } });
            Assert.Equal(1, JsonHelper.Deserialize<Dictionary<string, int>>(text)["a"]);
            // Malformed JSON gives null instead of throwing.
            Assert.Null(JsonHelper.Deserialize<Dictionary<string, int>>("{not json"));
        }

        [Fact]
        public async Task IncrementalCollection_RunsItsLoader()
        {
            // The list is declared before the lambda so the loader can add to it. The result's
            // Count comes from the loader's own LoadMoreItemsResult, so it is 2, not the 20
            // requested.
            IncrementalCollection<string> list = null;
            list = new IncrementalCollection<string>(async () =>
            {
                await Task.Delay(1);
                list.Add("a");
                list.Add("b");
                return new LoadMoreItemsResult { Count = 2 };
            });

            var result = await list.LoadMoreItemsAsync(20);

            Assert.Equal(2u, result.Count);
            Assert.Equal(new[] { "a", "b" }, list);
        }

        public class FirstPage : Page
        {
        }

        public class SecondPage : Page
        {
            public object Parameter;

            protected internal override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
            {
                this.Parameter = e.Parameter;
            }
        }

        [Fact]
        public void NavigationHelper_NeedsInitThenNavigatesAndExitsAtTheFirstPage()
        {
            // With no Frame as the window's content, Init leaves navigation unusable and Navigate
            // throws NavigationExcemtion.
            Window.Current.Content = null;
            NavigationHelper.Init();
            Assert.Throws<NavigationHelper.NavigationExcemtion>(() => NavigationHelper.Navigate(typeof(FirstPage)));

            var pages = new List<object>();
            // The callback builds an Application and a Frame, so Init succeeds there. Results go
            // into pages and are checked after Start returns. The second GoBack happens on the
            // first page.
            Application.Start(p =>
            {
                new Application();
                var frame = new Frame();
                Window.Current.Content = frame;
                NavigationHelper.Init();
                NavigationHelper.Navigate(typeof(FirstPage));
                NavigationHelper.Navigate(typeof(SecondPage), "room");
                pages.Add(((SecondPage)frame.Content).Parameter);
                NavigationHelper.GoBack();
                pages.Add(frame.Content);
                NavigationHelper.GoBack();
            }, "");

            Assert.Equal("room", pages[0]);
            Assert.IsType<FirstPage>(pages[1]);
        }
    }
}
