// Stands for what the XAML compiler generates from AboutPage.xaml: its x:Name fields and
// InitializeComponent.
namespace GarbeRex.View
{
    partial class AboutPage
    {
        private global::Windows.UI.Xaml.Controls.Button btnMail;
        private global::Windows.UI.Xaml.Controls.Button btnReview;

        public void InitializeComponent()
        {
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///View/AboutPage.xaml"));
        }
    }
}
