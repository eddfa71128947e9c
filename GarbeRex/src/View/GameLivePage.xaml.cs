/*
 * Live-room list page: clicking a room opens the playback page with that room's info, the refresh
 * button asks the view model to reload lives, and the about button opens the about page.
 */
using CylaLor;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace GarbeRex.View
{
    public sealed partial class GameLivePage : BranetorPageBase
    {
        public GameLivePage()
        {
            this.InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }

        private void ListView_ItemClick(object sender, ItemClickEventArgs e)
        {
            // A clicked item that is not a RoomBaseInfo becomes null, and that null is still
            // passed to the playback page.
            var info = e.ClickedItem as DataModel.RoomBaseInfo;
            CylaLor.NavigationHelper.Navigate(typeof(PlaybackPage), info);
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            var vm = ViewModel as GarbeRex.ViewModel.GameLiveViewModel;
            // The refresh button does nothing when the page's view model is not a
            // GameLiveViewModel.
            if (vm != null)
                vm.ReloadLives();
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            CylaLor.NavigationHelper.Navigate(typeof(AboutPage));
        }
    }
}
