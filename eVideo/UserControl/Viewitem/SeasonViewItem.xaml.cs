/*
 * Code-behind that only loads the markup for the season item with a poster; no logic runs beyond
 * InitializeComponent.
 */
namespace eVideo.UserControl
{
    /// <summary>
    /// 剧集详情页的季（DataContext 为 <see cref="Server.Models.Json.Season"/>）：海报、名称与集数，点击切换到该季
    /// </summary>
    public partial class SeasonViewItem : System.Windows.Controls.UserControl
    {
        public SeasonViewItem()
        {
            InitializeComponent();
        }
    }
}
