/*
 * Main application window. On first render it shows a wait dialog while the database is upgraded.
 * Back on the UI thread it then sets up the tray icon, the growl token, the title control and the
 * tab frame, opens the configured startup page and can load the music library. A background task
 * checks for a newer version and prompts through the growl panel under the same token. Closing
 * writes the window size back into the config, disposes the tray icon, saves and ends the process.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools;
using eVideo.Data;
using eVideo.Data.Model;
using eVideo.UserControl.MainWindow;
using eVideo.UserControl.MusicPlayer;
using eVideo.UserControl.Dialogs.Controls;
using eVideo.NfoLib;
using Newtonsoft.Json;
using eVideo.UserControl;
using MessageBox = HandyControl.Controls.MessageBox;
using Window = HandyControl.Controls.Window;
using eVideo.ViewModel;
using System.Collections.Generic;
using eVideo.Server;
using eVideo.Pages;
using eVideo.Tools.Helper;

namespace eVideo;

/// <summary>
/// 主窗口
/// </summary>
public partial class MainWindow : HandyControl.Controls.Window
{
    public ControlMusicPlayer MusicPlayer { get; set; }


    /// <summary>
    /// 主窗口
    /// </summary>

    public MainWindow()
    {
        InitializeComponent();
        // The size comes from config values that OnClosing writes back, so the window reopens at
        // its last normal size.
        Width = GlobalData.Config.MainWindowWidth;
        Height = GlobalData.Config.MainWindowHeight;
        // The test button is shown and wired only when a debugger is attached.
        if (Debugger.IsAttached)
        {
            TestBtn.Visibility = Visibility.Visible;
            TestBtn.Click += TestBtn_Click;
        }
    }

    private void TestBtn_Click(object sender, RoutedEventArgs e)
    {
        MovieNfo nfo = new MovieNfo();
        File.WriteAllText(@"H:\Documents\Tencent Files\10000000\FileRecv\NFO\朱庇特传奇 (2021)\tvshow.json", JsonConvert.SerializeObject(nfo));
        nfo.SaveNfo(@"H:\Documents\Tencent Files\10000000\FileRecv\NFO\朱庇特传奇 (2021)\tvshowTest.nfo");
    }

    protected override async void OnContentRendered(EventArgs e)
    {
        base.OnContentRendered(e);


        // The tab pages are built only after the upgrade inside the wait dialog completes.
        // ConfigureAwait(false) lets the continuation resume off the UI thread, which is why the
        // UI work below goes through Dispatcher.Invoke.
        await UserControl.Dialog.ShowWaitDialogAsync(ui =>
        {
            ui.SetTitle("初始化...");
            Db.UpgradeDatabase();
        }, this).ConfigureAwait(false);
        
        Application.Current.Dispatcher.Invoke(() =>
        {
            UINotifyIcon.Visibility = Visibility.Visible;
            // This token must match the one passed to Growl.Ask below, so that the version prompt
            // appears in this window's message panel.
            HandyControl.Controls.Growl.SetToken(UIMainWindowGrowlMsgPanel, "MainWindowGrowlMsgToken");
            UIControlTitle.Content = new ControlTitle();
            // This must run before NavigatePage, because it places the shared tab frame in the
            // window and gives it the back and forward buttons.
            InitTabPages();
            GlobalTabPage.Instance.NavigatePage(GlobalData.Config.StartupPage);
            GlobalData.ApplyConfigAsync();
            if (GlobalData.Config.IsInitMuiscLibAutoPlay)
            {
                GlobalTabPage.Instance.MusicMainPanelPage.InitializeMusicLib();
            }
        });


        // The version check runs on a thread-pool thread and its task is not awaited. The prompt's
        // callback returns true for both answers and only opens the download when the user agrees.
        Task.Run(() =>
        {
            if (GlobalData.Config.IsCheckNewVersion && AppPathInfo.GetNewVersionIsCanUp())
            {
                Growl.Ask("发现新版本是否前往下载？", a =>
                {
                    if (a)
                    {
                        AppPathInfo.GotoDownLoadEVIDEO();
                    }

                    return true;
                }, "MainWindowGrowlMsgToken");
            }
        });
    }


    protected override void OnClosing(CancelEventArgs e)
    {
        // Maximized state is cleared before the size is read, so the saved values come from the
        // normal window state.
        if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            Application.Current.MainWindow.WindowState = WindowState.Normal;
        GlobalData.Config.MainWindowWidth = Application.Current.MainWindow.Width;
        GlobalData.Config.MainWindowHeight = Application.Current.MainWindow.Height;
        UINotifyIcon.Visibility = Visibility.Collapsed;
        UINotifyIcon.Dispose();
        AppManager.SaveByAppExitEvent();
        // Environment.Exit(0) terminates the process at this point, so the statements after it do
        // not execute.
        Environment.Exit(0);
        base.OnClosing(e);
    }

    private void UINotifyIcon_Click(object sender, RoutedEventArgs e)
    {
        ShowVisible();
    }

    public void ShowVisible()
    {
        // Acts only when the window is hidden or inactive, and restores a minimized window after
        // showing and activating it.
        if (!IsVisible || !IsActive)
        {
            Show();
            Activate();
            if (WindowState == WindowState.Minimized)
                WindowState = WindowState.Normal;
        }
    }


    private void UITitleBar_PreviewMouseMove(object sender, MouseEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed) DragMove();
    }

    protected override void OnPreviewKeyUp(KeyEventArgs e)
    {
        if (e.Key == Key.Space)
        {
            // Space is ignored while a TextBox or ComboBox has focus, so typing and dropdown input
            // are not taken over. Playback toggles only while the player control is visible.
            if (e.KeyboardDevice.FocusedElement is not System.Windows.Controls.TextBox && e.KeyboardDevice.FocusedElement is not System.Windows.Controls.ComboBox)
            {
                if (UIControlMusicPlayer.IsVisible)
                {
                    if (ViewModelLocator.Instance.PageMusicPlayer.MediaElement.IsPlaying)
                    {
                        // Pause and Play are waited on synchronously, so the key handler blocks
                        // until the call finishes.
                        ViewModelLocator.Instance.PageMusicPlayer.MediaElement.Pause().GetAwaiter().GetResult();
                    }
                    else
                    {
                        ViewModelLocator.Instance.PageMusicPlayer.MediaElement.Play().GetAwaiter().GetResult();
                    }
                }
            }
        }

        base.OnKeyUp(e);
    }


    /// <summary>
    /// 打开抽屉
    /// </summary>
    private void UIOpenDrawerMenuBtn_Click(object sender, RoutedEventArgs e)
    {
        UIDrawerMenu.IsOpen = !UIDrawerMenu.IsOpen;
    }


    private void InitTabPages()
    {
        // Both buttons start disabled and are then handed to the shared frame control as its back
        // and forward controls.
        UIGoBack.IsEnabled = false;
        UIForward.IsEnabled = false;
        GlobalTabPage.Instance.TabFrameControl.GoBackControl = UIGoBack;
        GlobalTabPage.Instance.TabFrameControl.GoForwardControl = UIForward;
        UITabContrl.Content = GlobalTabPage.Instance.TabFrameControl;
    }


    /// <summary>
    /// Showing hides the tabs, toolbar and background and creates a fresh details page stored in
    /// GlobalTabPage. Hiding restores them and sets both that reference and the content to null,
    /// which is the state the border click tests.
    /// </summary>
    public void SwitchShowMusicDetails(bool isShow)
    {
        if (isShow)
        {
            UITabContrl.Visibility = Visibility.Collapsed;
            UITopToolBarPanel.Visibility = Visibility.Collapsed;
            UIImageBackground.Visibility = Visibility.Collapsed;

            UIMusicDetailsPage.Visibility = Visibility.Visible;
            UIMusicDetailsPage.Content = GlobalTabPage.Instance.MusicDetailsInfoPage = new PageMusicDetailsInfo();


            // The glyph and the tooltip change together to show what the next click will do.
            UIMusicDetailsBorderIconTxtb.Text = "\ue689";
            UIMusicInfoBorder.ToolTip = "关闭歌曲详情";
        }
        else
        {
            UITabContrl.Visibility = Visibility.Visible;
            UITopToolBarPanel.Visibility = Visibility.Visible;
            UIImageBackground.Visibility = Visibility.Visible;
            UIMusicDetailsPage.Visibility = Visibility.Collapsed;
            UIMusicDetailsPage.Content = GlobalTabPage.Instance.MusicDetailsInfoPage = null;
            UIMusicDetailsBorderIconTxtb.Text = "\ue688";
            UIMusicInfoBorder.ToolTip = "展开歌曲详情";
        }
    }


    private void UIMusicDetailsBorder_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        // Null content means the details are hidden, so each click flips the current state.
        if (UIMusicDetailsPage.Content == null)
        {
            SwitchShowMusicDetails(true);
        }
        else
        {
            SwitchShowMusicDetails(false);
        }
    }


    private void UIPlayListSwitchBtn_Click(object sender, RoutedEventArgs e)
    {
        UIMusicPlayListDrawer.IsOpen = true;
    }

    private void UIDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is System.Windows.Controls.DataGridCell cell)
        {
            // Only a double click on a cell whose row is bound to a Music loads that track into
            // the player.
            if (cell.DataContext is Server.Models.Music music)
            {
                ViewModelLocator.Instance.PageMusicPlayer.LoadMusic(music);
            }
        }
    }

    private void DeletePlayList_Click(object sender, RoutedEventArgs e)
    {
        // Loops until the grid reports no selected item, removing the current SelectedItem from
        // the play list on each pass.
        while (UIDataGridPlayList.SelectedItem != null)
        {
            GlobalData.MusicConfig.PlayList.Remove(UIDataGridPlayList.SelectedItem as Server.Models.Music);
        }

    }

    private void HideMusicPlayer_Click(object sender, RoutedEventArgs e)
    {
        // Hiding the player also closes the details page, so the tab pages become visible again.
        UIMusicPlayerPanel.Visibility = Visibility.Collapsed;
        SwitchShowMusicDetails(false);
    }
}
