/*
 * About page whose button handlers hand off to system apps: one opens a prefilled feedback email
 * draft, the other opens the store review page for this app.
 */
using CylaLor;
using System;
using Windows.ApplicationModel.Email;
using Windows.ApplicationModel.Store;
using Windows.Storage;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace GarbeRex.View
{
    public sealed partial class AboutPage : BranetorPageBase
    {
        public AboutPage()
        {
            this.InitializeComponent();
        }

        private async void mail_Click(object sender, RoutedEventArgs e)
        {
            EmailRecipient er = new EmailRecipient() { Name = "示例工作室", Address = "feedback@studio.example" };
            EmailMessage message = new EmailMessage() { Subject = "战旗客户端用户反馈" };
            message.To.Add(er);
            // This only shows the compose window with recipient and subject set; the user still
            // writes and sends the message.
            await EmailManager.ShowComposeNewEmailAsync(message);
        }

        private async void review_Click(object sender, RoutedEventArgs e)
        {
            // The app id is read from CurrentApp at run time, so the review link points at
            // whichever app is running.
            await Launcher.LaunchUriAsync(new Uri(@"ms-windows-store:reviewapp?appid=" + CurrentApp.AppId));
        }
    }
}
