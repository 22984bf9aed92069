/*
 * Shows an about dialog filled with the app version and a fixed readme text, and wires its
 * buttons. One button opens a GoodWindow modally, one runs the version check in AppPathInfo, and
 * one executes the shared feedback command. Pressing the mouse on the grid drags the borderless
 * window, and clicking the text block closes it.
 */
using eVideo.Data;
using HandyControl.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace eVideo.Window
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : HandyControl.Controls.Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            UIVerRun.Text = AppPathInfo.AppVersion;
            UIReadme.Text = "作者在网上找了许多影片管理程序，功能效果都不是很理想，于是利用业余时间开发了本程序；\n\n本软件完全免费，如果觉得不错请不要忘记打赏作者哦，谢谢啦~\n\n如果你有特殊功能需求是支持定制的。";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this handler until the opened window closes.
            new GoodWindow().ShowDialog();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
           AppPathInfo.GetNewVersionIsCanUpAskToUp();
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            Commands.OpenFeedBackUrlCommand.Execute(null);
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left mouse button is held down.
            DragMove();
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
