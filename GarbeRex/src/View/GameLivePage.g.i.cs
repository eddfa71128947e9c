// Stands for what the XAML compiler generates from GameLivePage.xaml: its x:Name fields and
// InitializeComponent.
namespace GarbeRex.View
{
    partial class GameLivePage
    {
        private global::Windows.UI.Xaml.Controls.TextBlock txtGameName;
        private global::Windows.UI.Xaml.Controls.ListView liveList;
        private global::Windows.UI.Xaml.Controls.AppBarButton btnRefresh;
        private global::Windows.UI.Xaml.Controls.AppBarButton btnAbout;

        public void InitializeComponent()
        {
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///View/GameLivePage.xaml"));
        }
    }
}
