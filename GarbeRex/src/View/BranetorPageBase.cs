/*
 * Base page that passes the frame's navigation events on to the view model it finds in its
 * DataContext, and hides or shows its bottom app bar on request.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using GarbeRex.ViewModel;

namespace GarbeRex.View
{
    /// <summary>
    /// Base of the app's pages: navigation is handed on to the page's view model, its DataContext.
    /// </summary>
    public class BranetorPageBase : Page
    {
        public BranetorVMBase ViewModel
        {
            // The as cast gives null when DataContext is unset or is not a BranetorVMBase, so each
            // caller below checks for null first.
            get { return this.DataContext as BranetorVMBase; }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (this.ViewModel != null)
                this.ViewModel.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            if (this.ViewModel != null)
                this.ViewModel.OnNavigatedFrom(e);
        }

        public void HideBottomBar()
        {
            // A page without a bottom app bar makes both calls do nothing.
            if (this.BottomAppBar != null)
                this.BottomAppBar.Visibility = Visibility.Collapsed;
        }

        public void ShowBottomBar()
        {
            if (this.BottomAppBar != null)
                this.BottomAppBar.Visibility = Visibility.Visible;
        }
    }
}
