/*
 * Runs the main video list: a UniformGrid of Video items inside a scroll viewer, with pagination
 * and a skin/channel popup. In page-split mode with auto jump on, scrolling to the bottom sets
 * isAtBottom, and wheel events passed to OnMouseWheel then advance the page. In lazy-load mode,
 * passing 85% of the extent requests the next page. ClearOffscreenImages runs after resizes and
 * after about 250 px of scrolling. It blanks the Image of items outside the viewport and restores
 * visible ones from VirtualTempImage.
 */
using eVideo.Server.Models;
using GalaSoft.MvvmLight.Messaging;
using HandyControl.Controls;
using HandyControl.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;

namespace App.Views
{
    public sealed partial class VideoMainPage : SimplePanel
    {
        public HandyControl.Controls.ScrollViewer MainScrollViewer;
        public UniformGrid VideoPanel;

        /// <summary>
        /// Counts wheel events while the list sits at the bottom; it is reset to 0 whenever a
        /// scroll leaves the bottom.
        /// </summary>
        private int wheelCountAtBottom = 0;
        private bool isAtBottom = false;

        private double scrollDistance = 0;

        public VideoMainPage()
        {
            this.InitializeComponent();
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
        }

        private void OpenPopupButton_Click(object obj, RoutedEventArgs e)
        {
            this.SkinPopup.IsOpen = true;
        }

        private void SkinItem_Click(object obj, RoutedEventArgs e)
        {
            this.SkinPopup.IsOpen = false;
        }

        private void ChannelSettingsButton_Click(object obj, RoutedEventArgs e)
        {
            this.SkinPopup.IsOpen = false;

            System.Windows.Window window = new ChannelSettingsWindow() { Topmost = true };
            window.ShowDialog();
        }

        private void VideoPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UniformGrid obj = sender as UniformGrid;
            // One column per full 187 px: a width of 800 gives floor(4.28) = 4 columns.
            obj.Columns = (int)Math.Floor(e.NewSize.Width / 187);

            this.ClearOffscreenImages();
        }
        /// <summary>
        /// 更新后, 跳转到视频列表的顶部
        /// </summary>
        private void VideoPagination_PageUpdated(object obj, FunctionEventArgs<int> e)
        {
            // In page-split auto-jump mode, moving to the top also leaves the bottom, so the next
            // ScrollChanged resets wheelCountAtBottom.
            this.ContentScrollViewer.ScrollToVerticalOffset(0);
        }

        private void ContentScrollViewer_Initialized(object obj, EventArgs args)
        {
            this.MainScrollViewer = obj as HandyControl.Controls.ScrollViewer;
        }

        private void VideoPanel_Initialized(object obj, EventArgs args)
        {
            this.VideoPanel = obj as UniformGrid;
        }
        /// <summary>
        /// 视频区域的滚轮事件  e.Delta有-120(下滑) 120(上滑)
        /// </summary>
        public void OnMouseWheel(object obj, MouseWheelEventArgs e)
        {
            if (!AppContext.GetSettings().IsVideoMainPageLoadModePageSplitAutoJump)
                return;
            if (this.isAtBottom)
            {
                this.wheelCountAtBottom++;
                // The fifth wheel event at the bottom and each one after it raise PageIndex by one
                // while it is below MaxPageCount.
                if (this.wheelCountAtBottom >= 5 && this.VideoPagination.PageIndex < this.VideoPagination.MaxPageCount)
                    this.VideoPagination.PageIndex++;
            }
        } 
        
        private void ContentScrollViewer_ScrollChanged(object obj, ScrollChangedEventArgs args)
        {
            this.BackToTopToggle.IsChecked = false;//滚动文件后回收右边工具栏

            if (this.ContentScrollViewer.VerticalOffset < 50)
            {
                this.BackToTopToggle.Visibility = Visibility.Hidden;
            }
            else
            {
                this.BackToTopToggle.Visibility = Visibility.Visible;
            }

            switch (AppContext.GetSettings().VideoMainPageLoadMode)
            {
                case VideoPageLoadMode.PageSplit:
                    if (!AppContext.GetSettings().IsVideoMainPageLoadModePageSplitAutoJump)
                        return;
                    // Example: offset 900 plus viewport 100 over extent 1000 gives 1.0, which
                    // meets the 0.9999 threshold and counts as the bottom.
                    bool num = (args.VerticalOffset + this.ContentScrollViewer.ViewportHeight) / args.ExtentHeight >= 0.9999;
                    this.isAtBottom = num;
                    // Keeps the count while still at the bottom and restarts it once the list
                    // scrolls away.
                    this.wheelCountAtBottom = num ? this.wheelCountAtBottom : 0;
                    break;
                case VideoPageLoadMode.LazyLoad:
                    // Example: offset 800 plus viewport 100 over extent 1000 gives 0.9, which is
                    // above 0.85, so the next page is requested.
                    if ((args.VerticalOffset + this.ContentScrollViewer.ViewportHeight) / args.ExtentHeight > 0.85)
                        AppHost.Instance.PageVideoMainPanelViewModel.PageJumpHelper.JumpPageLazyLoadNextPageAsync();
                    break;
            }

            //图片加载优化
            if (AppContext.GetSettings().VideoMainPageLoadMode == VideoPageLoadMode.LazyLoad)
            {
                // Three scrolls of 100 px total 300, which exceeds 250 and triggers a clear that
                // resets the total to 0.
                this.scrollDistance += Math.Abs(args.VerticalChange);
                if (this.scrollDistance > 250)
                    this.ClearOffscreenImages();
            }
        }

        public void ClearOffscreenImages()
        {
            // Exits unless the navigator reports the video main page and lazy-load mode is active.
            if (((MainWindow2)Application.Current.MainWindow).GetNavigator().bnh() != PageNavigator.PageKind.VideoMain)
                return;

            if (AppContext.GetSettings().VideoMainPageLoadMode != VideoPageLoadMode.LazyLoad)
                return;

            this.scrollDistance = 0;

            int num1;
            int num2 = 0;
            // Walks forward until bnl reports a child in the viewport, blanking each earlier item
            // that has an image and for which nd(Image) is false.
            for (int index = 0; index < this.VideoPanel.Children.Count; ++index)
            {
                ContentPresenter uiElement = (ContentPresenter)this.VideoPanel.Children[index];
                Video content = uiElement.Content as Video;
                if (ViewportHelper.bnl(this.ContentScrollViewer, uiElement))
                {
                    num2 = index;
                    break;
                }
                if (content.HasImage && !StringHelper.nd(content.Image))
                    content.Image = string.Empty;
            }
            int num3 = 0;
            // Walks backward from the last child the same way, leaving the visible band between
            // the two stops untouched.
            for (int index = this.VideoPanel.Children.Count - 1; index > 0; --index)
            {
                ContentPresenter uiElement = (ContentPresenter)this.VideoPanel.Children[index];
                Video content = uiElement.Content as Video;
                if (ViewportHelper.bnl(this.ContentScrollViewer, uiElement))
                {
                    num3 = index;
                    break;
                }
                if (content.HasImage && !StringHelper.nd(content.Image))
                    content.Image = string.Empty;
            }
            // Example: with 20 children and 6 to 11 visible, items 0 to 5 and 12 to 19 are
            // blanked, then 6 to 11 take VirtualTempImage where nd(Image) is true.
            if (num3 > num2)
            {
                for (int index = num2; index <= num3; ++index)
                {
                    Video content = ((ContentPresenter)this.VideoPanel.Children[index]).Content as Video;
                    if (content.HasImage && StringHelper.nd(content.Image))
                        content.Image = content.VirtualTempImage;
                }
            }
        }
    }
}
