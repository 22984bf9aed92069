/*
 * Handles the video details panel, whose DataContext is AppHost.Instance.PageVideoDetailsInfo.
 * Hovering shows the user rating control, and clicking the title opens a popup. The popup's
 * buttons write their own text into the current video's ABCDE field and save that column. A size
 * handler keeps three scroll viewers sized to the grid's second column, and RefreshDetailsContent
 * forwards to the hosted DefaultDetailsView.
 */
using eVideo.Server.Models;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Messaging;
using HandyControl.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace App.Views
{
    public sealed partial class VideoDetailsPanel : SimplePanel
    {
        public VideoDetailsPanel()
        {
            this.InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            base.DataContext = AppHost.Instance.PageVideoDetailsInfo;
            this.DetailsHost.SetContentHost(this.DetailsContentHost);
        }

        private void HoverRate_MouseEnter(object sender, MouseEventArgs e)
        {
            this.UserRate.Visibility = Visibility.Visible;
        }

        private void UserRate_MouseLeave(object sender, MouseEventArgs e)
        {
            this.UserRate.Visibility = Visibility.Collapsed;
        }

        private void TitleLabel_MouseDown(object obj, MouseButtonEventArgs args)
        {
            this.RatingPopup.IsOpen = true;
        }

        private void SourceButton_Click(object obj, RoutedEventArgs args)
        {
            // When AppContext.bpy() returns true, the click is ignored and the popup stays open.
            if (AppContext.bpy())
                return;

            this.RatingPopup.IsOpen = false;
            Button btn = obj as Button;

            AppHost.Instance.PageVideoDetailsInfo.CurrentVideo.ABCDE = btn.Content.ToString();
            // SqlSugar's UpdateColumns limits the UPDATE to the ABCDE column of this video's row
            // instead of rewriting every field.
            AppContext.GetDatabase().SugarClient.Updateable<Video>(AppHost.Instance.PageVideoDetailsInfo.CurrentVideo).UpdateColumns(it => it.ABCDE).ExecuteCommand();
        }

        internal void RefreshDetailsContent()
        {
            DefaultDetailsView uspv = this.DetailsContentHost.Content as DefaultDetailsView;
            // Does nothing when the hosted content is empty or is not a DefaultDetailsView.
            uspv?.awa();
        }

        /// <summary>
        /// 主信息区尺寸变更
        /// </summary>
        private void ContentGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: a second column 500 px wide gives each of the three viewers 440 px.
            this.CastScrollViewer.Width = ContentGrid.ColumnDefinitions[1].ActualWidth - 60;
            this.InfoScrollViewer.Width = ContentGrid.ColumnDefinitions[1].ActualWidth - 60;
            this.CommentScrollViewer.Width = ContentGrid.ColumnDefinitions[1].ActualWidth - 60;
        }
    }
}
