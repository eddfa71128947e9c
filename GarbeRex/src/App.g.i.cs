// Stands for what the XAML compiler generates from App.xaml: InitializeComponent and Main.
namespace GarbeRex
{
    partial class App
    {
        public void InitializeComponent()
        {
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///App.xaml"));
        }

        static void Main(string[] args)
        {
            global::Windows.UI.Xaml.Application.Start(p => new App());
        }
    }
}
