/*
 * Keeps a library tile's rating, resolution and TV-show tags in step with its bound Video, and
 * sends clicks to the matching details page. When the DataContext changes, the handler moves the
 * PropertyChanged subscription from the old item to the new one and recomputes the tags. Later
 * changes to any of the four relevant properties queue UpdateTags on the UI dispatcher.
 * OpenDetails serves both the left click and the menu item, so both entry points open the same
 * page.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Server.Models;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace eVideo.UserControl
{
    /// <summary>
    /// 影视库中的影视项（DataContext 为 <see cref="Video"/>）：海报、标题，单击打开详情，右键菜单播放、编辑等
    /// </summary>
    public partial class VideoViewItem : System.Windows.Controls.UserControl
    {
        public VideoViewItem()
        {
            InitializeComponent();
            // Unsubscribing from the old item matters because its event would otherwise keep a
            // reference to this control, and a recycled tile would go on refreshing tags for a
            // video it no longer shows.
            DataContextChanged += (s, e) =>
            {
                if (e.OldValue is INotifyPropertyChanged oldItem)
                {
                    oldItem.PropertyChanged -= Video_PropertyChanged;
                }
                if (e.NewValue is INotifyPropertyChanged newItem)
                {
                    newItem.PropertyChanged += Video_PropertyChanged;
                }
                // This runs even when the new value is not observable, so the tags collapse when
                // DataContext becomes null or is not a Video.
                UpdateTags();
            };
        }

        /// <summary>
        /// 评分、清晰度等在加入列表后才取得，取得后刷新标签
        /// </summary>
        private void Video_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName is nameof(Video.VideoView) or nameof(Video.Rating) or nameof(Video.Series) or nameof(Video.VideoType))
            {
                // InvokeAsync queues the refresh on the UI thread, because UpdateTags touches
                // controls and PropertyChanged may be raised from another thread.
                Dispatcher.InvokeAsync(UpdateTags);
            }
        }

        /// <summary>
        /// 按设置显示评分、清晰度与剧集标签
        /// </summary>
        private void UpdateTags()
        {
            var video = DataContext as Video;
            var config = GlobalData.Config;
            // The rating and TV-show tags are shown by default: "!= false" counts a null config as
            // on. The pixel tag uses "== true", so it stays hidden unless it is turned on.
            UIRatingTag.Visibility = video?.Rating > 0 && config?.IsShowVideoViewItemRating != false ? Visibility.Visible : Visibility.Collapsed;
            UIPixelTag.Visibility = !string.IsNullOrWhiteSpace(video?.VideoView?.Pixel) && config?.IsShowVideoViewItemPixel == true ? Visibility.Visible : Visibility.Collapsed;
            // The tag appears only for a TV show with no Series; a TVShow whose Series is set gets
            // no tag, because its tile opens the series page instead.
            UITvShowTag.Visibility = video is { VideoType: VideoDBType.TVShow, Series: null } && config?.IsShowVideoViewItemTvShowTag != false ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UIItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OpenDetails();
        }

        private void UIOpenDetailsMenu_Click(object sender, RoutedEventArgs e)
        {
            OpenDetails();
        }

        /// <summary>
        /// 打开详情页：系列合并显示时为系列详情，剧集为剧集详情，其余为电影详情
        /// </summary>
        private void OpenDetails()
        {
            if (DataContext is not Video video)
            {
                return;
            }

            // Series is checked before the type, so a TV show that belongs to a merged series
            // opens the series page, not its own details.
            if (video.Series != null)
            {
                Commands.NavigateToSeriesDetailsPageCommand.Execute(video.Series);
            }
            else if (video.VideoType == VideoDBType.TVShow)
            {
                GlobalTabPage.Instance.NavigatePage(GlobalTabPage.Instance.TvShowDetailsInfo, video.ID);
            }
            else
            {
                GlobalTabPage.Instance.NavigatePage(GlobalTabPage.Instance.MovieDetailsInfoPage, video.ID);
            }
        }
    }
}
