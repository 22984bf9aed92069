/*
 * Code-behind that only loads the markup for the compact season item; the constructor does nothing
 * beyond InitializeComponent.
 */
namespace eVideo.UserControl
{
    /// <summary>
    /// 剧集详情页的季（简洁模式，DataContext 为 <see cref="Server.Models.Json.Season"/>）：名称与集数，点击切换到该季
    /// </summary>
    public partial class SeasonEasyViewItem : System.Windows.Controls.UserControl
    {
        public SeasonEasyViewItem()
        {
            InitializeComponent();
        }
    }
}
