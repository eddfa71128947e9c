/*
 * Loads the live rooms of one game page by page into an incremental collection that a list control
 * can pull from. Navigation with a GameInfo parameter resets the state, stores the game id and
 * name, and starts the first load. Later pages are requested by the collection itself through
 * LoadLiveListAsync, which uses _currentIndex as the page number and REQ_COUNT as the page size.
 */
using DataModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Navigation;
using GarbeRex.Exceptions;
using GarbeRex.Utils;
using GarbeRex.WebApi;

namespace GarbeRex.ViewModel
{
    public class GameLiveViewModel : BranetorVMBase
    {
        const int REQ_COUNT = 20;
        string _gameId;
        /// <summary>
        /// Number of the last page requested; RequireLiveList increments it before each request, so
        /// resetting it to 0 makes the next request ask for page 1.
        /// </summary>
        int _currentIndex = 0;

        #region Live List
        IncrementalCollection<RoomBaseInfo> _liveList;
        public IncrementalCollection<RoomBaseInfo> LiveList
        {
            set
            {
                if (_liveList != value)
                {
                    _liveList = value;
                    RaisePropertyChanged(() => LiveList);
                }
            }
            get { return _liveList; }
        }
        #endregion Live List


        #region Game Name
        string _gameName;
        public string GameName
        {
            set
            {
                if (_gameName != value)
                {
                    _gameName = value;
                    RaisePropertyChanged(() => GameName);
                }
            }
            get { return _gameName; }
        }
        #endregion Game Name


        public override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (e.NavigationMode == NavigationMode.New)
            {
                var gameInfo = e.Parameter as GameInfo;
                if (gameInfo != null)
                {
                    _gameId = gameInfo.Id;
                    this.GameName = gameInfo.Name;

                    ReloadLives();
                }
            }
        }

        protected override void CleanDataModel()
        {
            base.CleanDataModel();
            this.LiveList = null;
            _currentIndex = 0;
            this.GameName = null;
            _gameId = null;
        }

        public void ReloadLives()
        {
            _currentIndex = 0;
            // The load task is not awaited, so ReloadLives returns before the list is filled.
            LoadLiveListAsync();
        }

        async Task<LoadMoreItemsResult> LoadLiveListAsync()
        {
            LoadingManager.ShowTopLoading();
            await Task.Delay(1);

            var liveList = await RequireLiveList();
            // A failed or canceled request yields null: the loader hides the indicator and reports
            // 0 items, leaving the list and HasMoreItems as they were.
            if (liveList == null)
            {
                LoadingManager.HideTopLoading();
                return new LoadMoreItemsResult { Count = 0 };
            }
            LoadingManager.HideTopLoading();

            // The collection is created on the first successful load with this method as its
            // loader, so scrolling for more items calls back into it.
            if (LiveList == null)
                LiveList = new IncrementalCollection<RoomBaseInfo>(LoadLiveListAsync);

            // Page 1 means a fresh load, so items from an earlier load are dropped before the new
            // ones are added.
            if (_currentIndex == 1)
                LiveList.Clear();
            // A short page marks the end: with REQ_COUNT 20, a reply of 13 rooms sets HasMoreItems
            // to false and stops further loads.
            if (liveList.Count < REQ_COUNT)
                LiveList.HasMoreItems = false;
            else
                LiveList.HasMoreItems = true;
            foreach (var live in liveList)
                LiveList.Add(live);

            if (LiveList.Count <= 0)
                ToastHelper.ShowToast("没有发现对应的直播");

            return new LoadMoreItemsResult { Count = (uint)liveList.Count };
        }

        async Task<List<RoomBaseInfo>> RequireLiveList()
        {
            List<RoomBaseInfo> res = null;
            _currentIndex++;
            await API_GameLives.Instance.GetLiveList(_gameId, _currentIndex, REQ_COUNT)
                            .ContinueWith(tResult =>
                            {
                                // Cancellation and faults leave res null; for a fault the inner
                                // exception's message is shown as a toast instead of being thrown.
                                if (tResult.IsCanceled)
                                    return;

                                if (tResult.IsFaulted)
                                {
                                    var err = tResult.Exception.InnerException;
                                    ToastHelper.ShowToast(err.Message);
                                    return;
                                }

                                res = tResult.Result.Rooms;
                            });

            return res;
        }

    }
}
