/*
 * Code-behind for a compact episode item: its context menu opens the file location of the bound
 * episode through EpisodeItemActions.
 */
using eVideo.Server.Models.Json;
using System.Windows;

namespace eVideo.UserControl
{
    /// <summary>
    /// 剧集详情页的集（简洁模式，DataContext 为 <see cref="Episode"/>）：序号与标题，点击播放
    /// </summary>
    public partial class EpisodeEasyViewItem : System.Windows.Controls.UserControl
    {
        public EpisodeEasyViewItem()
        {
            InitializeComponent();
        }

        private void UIOpenFolderMenu_Click(object sender, RoutedEventArgs e)
        {
            // A DataContext that is not an Episode becomes null, which OpenFolder ignores.
            EpisodeItemActions.OpenFolder(DataContext as Episode);
        }
    }
}
