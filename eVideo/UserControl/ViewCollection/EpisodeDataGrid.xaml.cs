/*
 * Code-behind for a grid of episodes. A double-click plays the episode under the pointer, and the
 * menu opens the selected episode's file location, both through EpisodeItemActions.
 */
using eVideo.Server.Models.Json;
using System.Windows;
using System.Windows.Input;

namespace eVideo.UserControl
{
    /// <summary>
    /// 剧集详情页的集列表（列表模式）：序号、标题与媒体信息，双击播放
    /// </summary>
    public partial class EpisodeDataGrid : System.Windows.Controls.UserControl
    {
        public EpisodeDataGrid()
        {
            InitializeComponent();
        }

        private void UIDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The DataContext of the clicked element identifies the row; a click on an element
            // whose DataContext is not an Episode is ignored.
            if (e.OriginalSource is FrameworkElement { DataContext: Episode episode })
            {
                EpisodeItemActions.Play(episode);
            }
        }

        private void UIOpenFolderMenu_Click(object sender, RoutedEventArgs e)
        {
            // With no selected row this passes null, which OpenFolder ignores.
            EpisodeItemActions.OpenFolder(UIDataGrid.SelectedItem as Episode);
        }
    }
}
