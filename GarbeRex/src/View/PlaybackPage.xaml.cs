/*
 * Page that hosts the media control; its view model hears of navigation through the base page, and
 * on leaving, the control's stream is cleaned up after that.
 */
using Windows.UI.Xaml.Navigation;

namespace GarbeRex.View
{
    public sealed partial class PlaybackPage : BranetorPageBase
    {
        public PlaybackPage()
        {
            this.InitializeComponent();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Leaving the page stops the stream.
            this.mediaControl.CleanupMediaStream();
        }
    }
}
