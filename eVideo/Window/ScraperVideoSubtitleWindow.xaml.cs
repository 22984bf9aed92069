/*
 * Window for searching subtitles for one video: it builds a view model bound to itself, prefills
 * the search box, and on provider selection clears earlier results and switches the scraper's
 * server provider.
 */
using System.Linq;
using System.Windows;
using eVideo.Server.Models;

namespace eVideo.Window;

/// <summary>
///     ScraperVideoSubtitleWindow.xaml 的交互逻辑
/// </summary>
public partial class ScraperVideoSubtitleWindow : HandyControl.Controls.Window
{
    public ScraperVideoSubtitleViewModel VM { get; set; }

    public ScraperVideoSubtitleWindow(Video video)
    {
        InitializeComponent();
          
        Data.GlobalData.RegisterWindowSizeConfig(this);

        // One instance serves both bindings and the handlers below.
        DataContext = VM = new ScraperVideoSubtitleViewModel(video, this);

        // A null video leaves the box empty.
        UISearch.Text = video?.Name??"";
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void UIComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        VM.SearchResult?.Clear();
        // The provider is matched by display name against the selected item's text.
        VM.ScraperClient.ScraperServerProvider = VM.ScraperClient.ScraperCollection
            .FirstOrDefault(i => i.ScraperProviderName == UIComboBox.SelectedItem.ToString()).ScraperServerProvider;
    }
}
