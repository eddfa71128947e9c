/*
 * Drives a playback page. When navigated to with a room summary, it shows a placeholder built from
 * that summary and requests the room's details. If the room's status is "2", it downloads an HLS
 * master playlist and turns each variant entry into a VideoResolution. The variants are sorted by
 * bandwidth, named by rank and published as ResolutionList, and the highest is selected, which
 * sets MediaSource through the SelectedResolution setter. Property updates made after the network
 * work go through CylaLor.WinrtDispatcherHelper.RunInMainThread.
 */
using DataModel;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Windows.UI.Core;
using Windows.UI.Xaml.Navigation;
using GarbeRex.Utils;
using GarbeRex.WebApi;

namespace GarbeRex.ViewModel
{
    public class PlaybackViewModel : BranetorVMBase
    {
        private Uri _mediaSource;
        private RoomDetailInfo _roomInfo;
        private VideoResolution _selectedResolution;
        private List<VideoResolution> _resolutionList;

        public Uri MediaSource
        {
            get { return _mediaSource; }
            set
            {
                if (_mediaSource != value)
                {
                    _mediaSource = value;
                    RaisePropertyChanged("MediaSource");
                }
            }
        }

        public RoomDetailInfo RoomInfo
        {
            get { return _roomInfo; }
            set
            {
                if (_roomInfo != value)
                {
                    _roomInfo = value;
                    RaisePropertyChanged("RoomInfo");
                }
            }
        }

        public VideoResolution SelectedResolution
        {
            get { return _selectedResolution; }
            // Choosing a non-null resolution also switches MediaSource to its Uri. Setting null
            // raises the change but leaves MediaSource as it was.
            set
            {
                if (_selectedResolution != value)
                {
                    _selectedResolution = value;
                    RaisePropertyChanged("SelectedResolution");
                    if (_selectedResolution != null)
                        MediaSource = _selectedResolution.Uri;
                }
            }
        }

        public List<VideoResolution> ResolutionList
        {
            get { return _resolutionList; }
            set
            {
                if (_resolutionList != value)
                {
                    _resolutionList = value;
                    RaisePropertyChanged("ResolutionList");
                }
            }
        }

        /// <summary>
        /// Only a RoomBaseInfo parameter starts loading; any other parameter leaves the current
        /// properties untouched. The placeholder lets the page show the title, avatar and online
        /// count before the full details arrive.
        /// </summary>
        public override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            var roomInfo = e.Parameter as RoomBaseInfo;
            if (roomInfo != null)
            {
                RoomInfo = new RoomDetailInfo
                {
                    Id = roomInfo.Id,
                    Title = roomInfo.Title,
                    Avatar = roomInfo.Avatar,
                    Online = roomInfo.Online
                };
                // The session token is passed as the request's sid argument.
                GetRoomInfo(roomInfo.Id, SessionManager.Token);
            }
        }

        /// <summary>
        /// MediaSource is cleared here on its own, because setting SelectedResolution to null below
        /// does not clear it.
        /// </summary>
        protected override void CleanDataModel()
        {
            base.CleanDataModel();
            MediaSource = null;
            RoomInfo = null;
            ResolutionList = null;
            SelectedResolution = null;
        }

        /// <summary>
        /// Shows the full-screen loading overlay, starts the room request and handles its outcome
        /// in a continuation. If the request is cancelled, the overlay is hidden and nothing else
        /// happens. If it faults, the inner exception's message is shown as a toast and the
        /// placeholder RoomInfo stays.
        /// </summary>
        private void GetRoomInfo(string roomId, string sid)
        {
            LoadingManager.ShowFullScreenLoading("正在加载...");
            var task = API_RoomInfo.Instance.GetRoomInfo(roomId, sid);
            // The continuation runs on the default task scheduler rather than the UI thread, which
            // is why later property changes are marshalled with RunInMainThread.
            task.ContinueWith(async task1 =>
            {
                if (task.IsCanceled)
                {
                    LoadingManager.HideFullScreenLoading();
                    return;
                }
                else if (task.IsFaulted)
                {
                    var exception = task.Exception.InnerException;
                    ToastHelper.ShowToast(exception.Message);
                }
                else
                {
                    // Any status other than "2" (live) shows the toast and skips loading the
                    // playlist. In that case RoomInfo stays as the placeholder.
                    if (task.Result.Status != "2")
                    {
                        //主播尚未开播
                        ToastHelper.ShowToast("主播尚未开播");
                    }
                    else
                    {
                        // The playlist is awaited first, so the full details replace the
                        // placeholder only after the qualities are set, or after the download
                        // failed with a toast.
                        try
                        {
                            // The playlist URL is built from the room's VideoId. Any exception
                            // from the download or parsing is caught below and turned into a
                            // toast.
                            await DownloadParentM3u8(String.Format("http://hls.stream.example/zqlive/{0}.m3u8", task.Result.VideoId));
                        }
                        catch (Exception)
                        {
                            ToastHelper.ShowToast("加载节目失败，重进试试吧");
                        }
                        CylaLor.WinrtDispatcherHelper.RunInMainThread(() => { RoomInfo = task.Result; });
                    }
                }
                // Reached after the faulted, not-live and live paths alike, so the overlay is
                // hidden in every case except cancellation, which has already hidden it.
                LoadingManager.HideFullScreenLoading();
            });
        }

        /// <summary>
        /// 获取各个清晰度播放地址
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        private async Task DownloadParentM3u8(string uri)
        {
            // The whole response is copied into memory and decoded as UTF-8 before parsing. An
            // empty body leaves ResolutionList and SelectedResolution unchanged.
            var httpWebRequest = WebRequest.Create(uri);
            var response = await httpWebRequest.GetResponseAsync();
            using (var stream = response.GetResponseStream())
            {
                using (var memStream = new MemoryStream())
                {
                    stream.CopyTo(memStream);
                    if (memStream != null && memStream.Length > 0)
                    {
                        memStream.Seek(0, SeekOrigin.Begin);
                        var data = new byte[memStream.Length];
                        memStream.Read(data, 0, data.Length);
                        var fileInfoString = Encoding.UTF8.GetString(data, 0, data.Length);
                        // The first piece is the playlist header before the first variant tag, so
                        // Skip(1) drops it. A playlist without the tag yields a single piece, and
                        // nothing is published.
                        var listStr = fileInfoString.Split(new string[] {"#EXT-X-STREAM-INF:"},
                            StringSplitOptions.None);
                        if (listStr.Length > 1)
                        {
                            var list = new List<VideoResolution>();
                            listStr = listStr.Skip(1).ToArray();
                            foreach (var s in listStr)
                            {
                                try
                                {
                                    var resolution = new VideoResolution();
                                    //PROGRAM-ID=0,BANDWIDTH=928000\nlive123_1_600.m3u8\n
                                    var commaIndex = s.IndexOf(',');
                                    // Each piece holds attributes up to the first newline,
                                    // followed by the variant URI. For the sample above,
                                    // "PROGRAM-ID=" ends at index 11 and the comma is at 12, so
                                    // ProgramId is "0". BANDWIDTH is read from after its name up
                                    // to the newline, giving 928000.
                                    var newLineIndex = s.IndexOf('\n');
                                    var programIdIndex = s.IndexOf("PROGRAM-ID=");
                                    if (programIdIndex > -1 && commaIndex > programIdIndex + "PROGRAM-ID=".Length)
                                    {
                                        //PROGRAM-ID
                                        var programId = s.Substring(programIdIndex + "PROGRAM-ID=".Length,
                                            commaIndex - (programIdIndex + "PROGRAM-ID=".Length));
                                        resolution.ProgramId = programId;
                                    }
                                    var bandwidthIndex = s.IndexOf("BANDWIDTH=");
                                    if (bandwidthIndex > -1 && newLineIndex > bandwidthIndex + "BANDWIDTH=".Length)
                                    {
                                        //BANDWIDTH
                                        var band = s.Substring(bandwidthIndex + "BANDWIDTH=".Length,
                                            newLineIndex - (bandwidthIndex + "BANDWIDTH=".Length));
                                        // The value must run straight to the newline. If another
                                        // attribute follows BANDWIDTH, Convert.ToInt32 throws and
                                        // the catch below drops the entry.
                                        resolution.BandWidth = Convert.ToInt32(band);
                                    }
                                    //url
                                    var part = s.Substring(newLineIndex + 1);
                                    // The rest of the piece after the first newline is taken as
                                    // the URI. A value starting with "http" is used as it is; any
                                    // other value is appended to the fixed live path.
                                    if (part.StartsWith("http"))
                                        resolution.Uri = new Uri(part);
                                    else
                                        resolution.Uri = new Uri("http://hls.stream.example/zqlive/" + part);
                                    // Entries that throw anywhere above are skipped by the empty
                                    // catch, so the list can be shorter than the number of tags.
                                    list.Add(resolution);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            CylaLor.WinrtDispatcherHelper.RunInMainThread(() =>
                            {
                                // Sorts ascending by BandWidth. An entry that had no BANDWIDTH
                                // keeps 0 and sorts first.
                                list.Sort((r1, r2) => r1.BandWidth > r2.BandWidth ? 1 : (r1.BandWidth == r2.BandWidth ? 0 : -1));
                                //标清 高清 超清
                                for (int i = 0; i < list.Count; i++)
                                {
                                    // The three names go to ranks 0, 1 and 2, from lowest to
                                    // highest bandwidth. A fourth or later entry keeps whatever
                                    // Name it already had. For example, bandwidths 1500000, 928000
                                    // and 400000 are sorted to 400000, 928000 and 1500000 and
                                    // named in that order.
                                    switch (i)
                                    {
                                        case 0:
                                            list[i].Name = "标清";
                                            break;
                                        case 1:
                                            list[i].Name = "高清";
                                            break;
                                        case 2:
                                            list[i].Name = "超清";
                                            break;
                                    }
                                }
                                ResolutionList = list;
                                // LastOrDefault picks the highest bandwidth, and its setter then
                                // sets MediaSource. If every entry failed, the list is empty, the
                                // selection is null and MediaSource keeps its previous value.
                                SelectedResolution = ResolutionList.LastOrDefault();
                            });
                        }
                    }
                }
            }
        }
    }
}
