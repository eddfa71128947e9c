// Stands for what the XAML compiler generates from MediaControl.xaml: its x:Name fields and
// InitializeComponent.
namespace GarbeRex.UserControls
{
    partial class MediaControl
    {
        private global::Windows.UI.Xaml.Media.Animation.Storyboard sb_showMask;
        private global::Windows.UI.Xaml.Media.Animation.Storyboard sb_hideMask;
        private global::Windows.UI.Xaml.Media.Animation.Storyboard sb_loading;
        private global::Windows.UI.Xaml.Controls.MediaElement player;
        private global::Windows.UI.Xaml.Controls.Grid maskTop;
        private global::Windows.UI.Xaml.Controls.Image heart_subscribed;
        private global::Windows.UI.Xaml.Controls.Image heart_unsubscribed;
        private global::Windows.UI.Xaml.Controls.Grid maskBottom;
        private global::Windows.UI.Xaml.Controls.ComboBox resolutionCombo;
        private global::Windows.UI.Xaml.Controls.Image screen_expand;
        private global::Windows.UI.Xaml.Controls.Image screen_collapse;
        private global::Windows.UI.Xaml.Controls.StackPanel loadingPannel;
        private global::Windows.UI.Xaml.Shapes.Rectangle rec1;
        private global::Windows.UI.Xaml.Shapes.Rectangle rec2;
        private global::Windows.UI.Xaml.Shapes.Rectangle rec3;
        private global::Windows.UI.Xaml.Shapes.Rectangle rec4;
        private global::Windows.UI.Xaml.Shapes.Rectangle rec5;

        public void InitializeComponent()
        {
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///UserControls/MediaControl.xaml"));
        }
    }
}
