/*
 * Backs an about dialog whose constructor fills the version run from ImagePathResolver.AppVersion
 * and the status text from a resource string. Its buttons open the splash window, call
 * ImagePathResolver.bon(), or run the main view model's feedback command.
 */
using HandyControl.Controls;
using System.Windows;
using System.Windows.Input;

namespace App.Views
{
    public sealed partial class AboutWindow : GlowWindow
    {
        public AboutWindow()
        {
            this.InitializeComponent();

            this.VersionRun.Text = ImagePathResolver.AppVersion;
            this.StatusTextBlock.Text = ResourceStrings.pj(-1785819006);
        }
        

        private void SplashButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks the about window until the splash window closes.
            new SplashWindow().ShowDialog();
        }
        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            ImagePathResolver.bon();
        }
        private void FeedbackButton_Click(object sender, RoutedEventArgs e)
        {
            AppHost.Instance.Main.FeedBackCommand.Execute(null);
        }
       
        private void TitleGrid_MouseDown(object obj, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        private void CloseTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        
    }
}
