using GalaSoft.MvvmLight.Ioc;

namespace GarbeRex.ViewModel
{
    /// <summary>
    /// The pages' view models, one of each for the app's life; App.xaml holds it as "Locator".
    /// </summary>
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // A new run of the app starts with new view models.
            SimpleIoc.Default.Reset();
            SimpleIoc.Default.Register<GameLiveViewModel>();
            SimpleIoc.Default.Register<PlaybackViewModel>();
        }

        public GameLiveViewModel GameLive
        {
            get { return SimpleIoc.Default.GetInstance<GameLiveViewModel>(); }
        }

        public PlaybackViewModel Playback
        {
            get { return SimpleIoc.Default.GetInstance<PlaybackViewModel>(); }
        }
    }
}
