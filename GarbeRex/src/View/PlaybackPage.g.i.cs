// Stands for what the XAML compiler generates from PlaybackPage.xaml: its x:Name fields and
// InitializeComponent.
namespace GarbeRex.View
{
    partial class PlaybackPage
    {
        private global::GarbeRex.UserControls.MediaControl mediaControl;
        private global::Windows.UI.Xaml.Controls.TextBlock txtTitle;
        private global::Windows.UI.Xaml.Controls.TextBlock txtNickName;
        private global::Windows.UI.Xaml.Controls.TextBlock txtOnline;

        public void InitializeComponent()
        {
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///View/PlaybackPage.xaml"));
        }
    }
}
