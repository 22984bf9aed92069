/*
 * Code-behind for an episode item, plus EpisodeItemActions, the play and open-folder logic that
 * the episode views share. Releasing the left mouse button on the item plays the bound Episode by
 * running PlayerTvShowDetailsEpisodeCommand with its file path. The menu shows the file in its
 * folder. Both actions ignore a null episode.
 */
using eVideo.Server.Models.Json;
using System.Windows;
using System.Windows.Input;

namespace eVideo.UserControl
{
    /// <summary>
    /// 剧集详情页的集（DataContext 为 <see cref="Episode"/>）：缩略图、标题与媒体信息，点击播放
    /// </summary>
    public partial class EpisodeViewItem : System.Windows.Controls.UserControl
    {
        public EpisodeViewItem()
        {
            InitializeComponent();
        }

        private void UIItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A DataContext that is not an Episode becomes null, and Play then does nothing.
            EpisodeItemActions.Play(DataContext as Episode);
        }

        private void UIOpenFolderMenu_Click(object sender, RoutedEventArgs e)
        {
            EpisodeItemActions.OpenFolder(DataContext as Episode);
        }
    }
}

namespace eVideo.UserControl
{
    /// <summary>
    /// 集的操作（集的各种视图共用）
    /// </summary>
    internal static class EpisodeItemActions
    {
        /// <summary>
        /// 播放该集（记录为剧集最近播放的一集）
        /// </summary>
        public static void Play(Episode episode)
        {
            // An episode without a file path is skipped, and nothing is shown to the user.
            if (episode == null || string.IsNullOrWhiteSpace(episode.FilePath))
            {
                return;
            }
            // Only the file path is passed to the command; the Episode object itself is not.
            Commands.PlayerTvShowDetailsEpisodeCommand.Execute(episode.FilePath);
        }

        /// <summary>
        /// 在资源管理器中打开并选中该集文件
        /// </summary>
        public static void OpenFolder(Episode episode)
        {
            if (episode == null)
            {
                return;
            }
            // The file is checked first, so a missing file gives an error box instead of an
            // attempt to open a path that no longer exists.
            if (System.IO.File.Exists(episode.FilePath))
            {
                Tools.Helper.OpenFileOrFolderPathHelper.OpenPath(episode.FilePath);
            }
            else
            {
                HandyControl.Controls.MessageBox.Error("视频文件不存在或已删除！", "打开失败");
            }
        }
    }
}
