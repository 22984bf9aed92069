/*
 * Lets the user choose how file details are shown from a popup of text items. The choice is saved
 * in the app settings, and a newly created view is placed into a ContentControl supplied from
 * outside. SetContentHost must run before any mode is picked, because RefreshContent writes into
 * that host. Clicking the title opens the popup, and picking an item closes it.
 */
using HandyControl.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views
{
    /// <summary>
    /// 文件详情页的显示模式切换面板
    /// </summary>
    public sealed partial class FileDetailsViewModePanel : SimplePanel
    {
        private ContentControl contentHost;

        public FileDetailsViewModePanel()
        {
            InitializeComponent();
        }

        private void ModeItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ModePopup.IsOpen = false;
            // Each mode item's Tag holds the integer value of a FileDetailsViewMode; a Tag that
            // cannot convert to int throws here.
            int mode = System.Convert.ToInt32((sender as TextBlock).Tag);
            // Picking the mode that is already active keeps the current view instead of rebuilding
            // it.
            if (mode.Equals((int)AppContext.GetSettings().VideoCollecitonFileDetailsPageViewMode))
            {
                return;
            }
            AppContext.GetSettings().VideoCollecitonFileDetailsPageViewMode = (FileDetailsViewMode)mode;
            RefreshContent();
        }

        public void SetContentHost(ContentControl host)
        {
            contentHost = host;
            // Only an empty host is filled, so a host that already shows a view keeps it until the
            // mode changes.
            if (contentHost.Content == null)
            {
                RefreshContent();
            }
        }

        private void RefreshContent()
        {
            // Hidden first and shown again only in the grid case, so leaving grid mode always
            // hides the expand button.
            ExpandButton.Visibility = Visibility.Collapsed;
            switch (AppContext.GetSettings().VideoCollecitonFileDetailsPageViewMode)
            {
                case FileDetailsViewMode.Status:
                    contentHost.Content = new StatusPanel();
                    TitleText.Text = "状态视图";
                    return;
                case FileDetailsViewMode.Grid:
                    contentHost.Content = new AdaptiveGridPanel();
                    TitleText.Text = "网格视图";
                    ExpandButton.Visibility = Visibility.Visible;
                    return;
            }
            // Any mode other than Status or Grid falls through to the default view.
            contentHost.Content = new DefaultDetailsView();
            TitleText.Text = "默认视图";
        }

        private void TitleText_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ModePopup.IsOpen = true;
        }
    }
}
