/*
 * Acts as the title bar of the application's main window. Its buttons minimize, toggle maximize,
 * shut the application down, or open a theme popup. Picking a theme stores the skin in the
 * settings and applies it through SingleInstanceApp. The panel also follows the main window's
 * StateChanged to swap the maximize button's label and clear offscreen images on the download
 * page.
 */
using eVideo.Server.Models;
using HandyControl.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace App.Views
{
    /// <summary>
    /// TitleBarPanel.xaml 的交互逻辑
    /// </summary>
    public sealed partial class TitleBarPanel : SimplePanel
    {
        public TitleBarPanel()
        {
            this.InitializeComponent();

            // Application.Current.MainWindow must already exist when this panel is constructed,
            // since the subscription is made on it here.
            Application.Current.MainWindow.StateChanged += this.MainWindow_StateChanged;
        }

        private void ThemeButton1_Click(object sender,RoutedEventArgs args)
        {
            this.ThemePopup.IsOpen = true;
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs args)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        private void MaximizeButton_Click(object sender, RoutedEventArgs args)
        {
            MainWindow2 mainWindow = Application.Current.MainWindow as MainWindow2;
            if (mainWindow != null)
                mainWindow.WindowState = mainWindow.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs args)
        {
            Application.Current.Shutdown();
        }

        private void ThemeList_Click(object sender, RoutedEventArgs args)
        {
            // Reads OriginalSource, so a click bubbled from any button in the list reaches this
            // handler; only buttons whose Tag is a SkinType are acted on.
            if (args.OriginalSource is Button btn)
            {
                if (btn.Tag is SkinType skin)
                {
                    // The popup closes before the early return, so re-picking the current skin
                    // only dismisses it, without saving or re-applying.
                    this.ThemePopup.IsOpen = false;
                    if (skin.Equals(AppContext.GetSettings().Skin))
                        return;

                    AppContext.GetSettings().Skin = skin;
                    AppContext.yd();
                    ((SingleInstanceApp)Application.Current).ApplySkin(skin);
                }
            }
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            MainWindow2 mainWindow = Application.Current.MainWindow as MainWindow2;
            mainWindow.GetDownloadPage()?.ClearOffscreenImages();
            // Runs on every state change, including ones not made through MaximizeButton_Click, so
            // the label always matches the current window state.
            this.MaximizeButton.Content = mainWindow.WindowState == WindowState.Maximized ? ResourceStrings.pj(-1785820433) : ResourceStrings.pj(-1785820442);
        }
    }
}
