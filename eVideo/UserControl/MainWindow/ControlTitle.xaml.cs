/*
 * Serves as the main window's title bar: it minimizes, maximizes and restores, and closes the
 * window; it applies a chosen skin; and it turns a background image on or off. The maximize button
 * saves the window bounds in NormalRect so that the next click can put them back. Settings are
 * read from and written to GlobalData.Config. The background image reaches the window only through
 * the main view model's MainWindowImageBackground.
 */
using eVideo.Data;
using eVideo.Data.Enum;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.Tools.Extension;
using eVideo.ViewModel;
using eVideo.Window;
using HandyControl.Controls;
using HandyControl.Themes;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using static eVideo.Tools.Helper.ImageHelper;

namespace eVideo.UserControl.MainWindow
{
    /// <summary>
    /// ControlTitle.xaml 的交互逻辑
    /// </summary>
    public partial class ControlTitle : HandyControl.Controls.SimplePanel
    {
        /// <summary>
        /// Holds the window bounds saved before maximizing. Rect.Empty means the window is in its
        /// normal state.
        /// </summary>
        private Rect NormalRect = Rect.Empty;

        public ControlTitle()
        {

            // The checkboxes are named XAML elements, so they exist only after InitializeComponent
            // runs.
            InitializeComponent();
            //检查是否显示了背景图，如果显示在应用程序背景
            if (GlobalData.Config.IsShowMainBgmImg)
            {
                UIMainBgmChk.IsChecked = GlobalData.Config.IsShowMainBgmImg;
                // If the saved path no longer points to a file, the background is cleared even
                // though the checkbox stays checked.
                ApplyMainBgmImg(GlobalData.Config.MainBgmImgPath);
            }
            if (GlobalData.Config.IsEnableBlurMainBgmImg)
            {
                UIIsEnableBlurMainBgmImg.IsChecked = GlobalData.Config.IsEnableBlurMainBgmImg;
            }
        }
        private void OpenBtnContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // 从代码打开的菜单没有放置目标，也就取不到按钮的 DataContext
            (sender as System.Windows.Controls.Button).ContextMenu.PlacementTarget = sender as System.Windows.Controls.Button;
            (sender as System.Windows.Controls.Button).ContextMenu.IsOpen = true;
        }

        private void UISkinBtn_Click(object sender, RoutedEventArgs e)
        {
            UISkinPop.IsOpen = true;
        }

        private void UIMinBtn_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        private void UIMaxBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clicking from the normal state saves the current bounds and fills the work area. For
            // example, bounds of (100,50,800,600) are stored, the window is set to the work area,
            // and the next click restores (100,50,800,600).
            if (NormalRect.IsEmpty)
            {
                NormalRect = new Rect(Application.Current.MainWindow.Left,
                    Application.Current.MainWindow.Top,
                    Application.Current.MainWindow.Width,
                    Application.Current.MainWindow.Height);
                // Sizing to the work area, rather than setting WindowState.Maximized, leaves the
                // taskbar uncovered.
                SetWindowRect(SystemParameters.WorkArea);//工作区大小
                UIMaxBtn.Content = "\ue677";
            }
            else
            {
                SetWindowRect(NormalRect);
                // Clearing the saved bounds makes the next click maximize again.
                NormalRect = Rect.Empty;
                UIMaxBtn.Content = "\ue673";
            }
        }

        private void SetWindowRect(Rect rect)
        {
            // Position is set before size, one property at a time, on the application's main
            // window.
            Application.Current.MainWindow.Left = rect.Left;
            Application.Current.MainWindow.Top = rect.Top;
            Application.Current.MainWindow.Height = rect.Height;
            Application.Current.MainWindow.Width = rect.Width;
        }

        private void UICloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // A mode that matches none of the three cases does nothing.
            switch (GlobalData.Config.MainwindowCloseMode)
            {
                case CloseWindownMode.Tips:
                    System.Windows.Window closeTip = new MainWindowClosingTipsWindow();
                    closeTip.Owner = Application.Current.MainWindow;
                    // The tips dialog is modal and owned by the main window, so it stays centered
                    // over it and blocks it until closed.
                    closeTip.ShowDialog();
                    break;
                case CloseWindownMode.MinWithHideNotifyIcon:
                    Application.Current.MainWindow.Hide();
                    break;
                case CloseWindownMode.Close:
                    AppManager.Exit();
                    break;
            }
        }

        private void ButtonSkins_OnClick(object sender, RoutedEventArgs e)
        {
            // The skin comes from the clicked button's Tag. Clicks whose source is not a button
            // tagged with an eSkinType are ignored.
            if (e.OriginalSource is System.Windows.Controls.Button btn && btn.Tag is eSkinType skinType)
            {
                UISkinPop.IsOpen = false;
                // Picking the current skin only closes the popup; nothing is saved or reapplied.
                if (skinType.Equals(GlobalData.Config.Skin))
                {
                    return;
                }
                GlobalData.Config.Skin = skinType;
                GlobalData.Save();  //保存上次的皮肤
                (App.Current as App).UpdateSkin(skinType);
            }
        }


        /// <summary>
        /// 全局背景随机图片checkbox 按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CostomBackImgCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var thisSender = sender as System.Windows.Controls.CheckBox;
            if (thisSender != null)
            {
                if (thisSender.IsChecked == true)
                {
                    var imgPath = GlobalData.Config.MainBgmImgPath;
                    // The user is asked for a file only when no saved path exists or its file has
                    // gone.
                    if (imgPath.IsNothing() || !File.Exists(imgPath))
                    {
                        if (!SelectLocalImageFile(out imgPath))
                        {
                            // If the dialog is cancelled, the checkbox is unchecked again so it
                            // does not claim a background that was never applied.
                            thisSender.IsChecked = false;
                            return;
                        }
                    }
                    // A freshly chosen path is written to the config inside ApplyMainBgmImg.
                    ApplyMainBgmImg(imgPath);
                }
                else
                    ApplyMainBgmImg("");
                // The show flag follows the checkbox's final state, including a revert after a
                // cancelled dialog.
                GlobalData.Config.IsShowMainBgmImg = thisSender.IsChecked.Value;
            }
        }

        private void SelectBGM_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (SelectLocalImageFile(out var path))
            {
                // The new path is saved even when display is off, so checking the box later uses
                // it without asking again.
                GlobalData.Config.MainBgmImgPath = path;
                if (GlobalData.Config.IsShowMainBgmImg)
                    ApplyMainBgmImg(path);
                return;
            }
        }

        private void ApplyMainBgmImg(string imgPath)
        {
            // A missing file or an empty string clears the background. The saved path is left
            // alone, so unchecking and rechecking brings back the same image.
            if (File.Exists(imgPath))
            {
                GlobalData.Config.MainBgmImgPath = imgPath;
                ViewModelLocator.Instance.Main.MainWindowImageBackground = imgPath;
            }
            else
            {
                ViewModelLocator.Instance.Main.MainWindowImageBackground = "";
            }     
        }

        private void UIEnableBlurWindow_Click(object sender, RoutedEventArgs e)
        {
        }
        private void UIIsEnableBlurMainBgmImg_Click(object sender, RoutedEventArgs e)
        {
            GlobalData.Config.IsEnableBlurMainBgmImg = UIIsEnableBlurMainBgmImg.IsChecked.Value;
        }
    }
}
