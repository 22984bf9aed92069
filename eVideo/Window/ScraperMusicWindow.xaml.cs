/*
 * Music scraper window: a search bar and provider picker over a view model. The constructor fills
 * the search text and selects the combo label matching the configured default music provider.
 * Choosing a label records it as the default, switches the shared scraper client to the provider
 * whose ScraperProviderName equals the label, and clears old results. On closing, the client's
 * current provider is saved as the music default, then the client is reset to the automatic-scrape
 * default provider.
 */
using eVideo.Data;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using HandyControl.Controls;
using ScraperLib.Model.Enums;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Window
{
    /// <summary>
    /// ScraperMusicWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScraperMusicWindow : HandyControl.Controls.Window
    {

        public ScraperMusicWindow(string keyt)
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
            // The view model starts with an empty keyword; the passed text only goes into the
            // search bar.
            DataContext =  VM = new ScraperMusicWindowViewModel("", this);
            SearchBar.Text= keyt;
            // A provider value without a case leaves the combo box selection as it is.
            switch (GlobalData.Config.ScraperServerProviderByMusicDefault)
            {
                case ScraperLib.Model.Enums.ScraperServerProvider.NetEasy:
                    ComboBox.SelectedItem = "网易云";
                    break;
                case ScraperLib.Model.Enums.ScraperServerProvider.Tencent:
                    ComboBox.SelectedItem = "QQ";
                    break;
                case ScraperLib.Model.Enums.ScraperServerProvider.KuGou:
                    ComboBox.SelectedItem = "酷狗";
                    break;
                case ScraperLib.Model.Enums.ScraperServerProvider.KuWo:
                    ComboBox.SelectedItem = "酷我";
                    break;
            }
            Closing += ScraperMusicWindow_Closing;
        }

        private void ScraperMusicWindow_Closing(object? sender, CancelEventArgs e)
        {
            // Saving must happen before the reset, because the next line overwrites the shared
            // client's provider used for automatic scraping.
            GlobalData.Config.ScraperServerProviderByMusicDefault = ScraperMusicHelper.Instance.ScraperClient.ScraperServerProvider;
            ScraperMusicHelper.Instance.ScraperClient.ScraperServerProvider = (ScraperServerProvider)GlobalData.Config.AutoScraperLibMusicDefulatProvider;
        }

        public ScraperMusicWindowViewModel VM
        {
            get;set;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is HandyControl.Controls.ComboBox comboBox)
            {
                // These labels must match both the combo box items and each scraper's
                // ScraperProviderName for the lookup below to find a provider.
                switch (comboBox.SelectedItem!.ToString())
                {
                    case "网易云":
                        GlobalData.Config.ScraperServerProviderByMusicDefault = ScraperLib.Model.Enums.ScraperServerProvider.NetEasy;
                        break;
                    case "QQ":
                        GlobalData.Config.ScraperServerProviderByMusicDefault = ScraperLib.Model.Enums.ScraperServerProvider.Tencent;
                        break;
                    case "酷狗":
                        GlobalData.Config.ScraperServerProviderByMusicDefault = ScraperLib.Model.Enums.ScraperServerProvider.KuGou;
                        break;
                    case "酷我":
                        GlobalData.Config.ScraperServerProviderByMusicDefault = ScraperLib.Model.Enums.ScraperServerProvider.KuWo;
                        break;
                }
                ScraperMusicHelper.Instance.ScraperClient.ScraperServerProvider = ScraperMusicHelper.Instance.ScraperClient.ScraperCollection.FirstOrDefault(i => i.ScraperProviderName == comboBox.SelectedItem.ToString()).ScraperServerProvider;
                // Results from the previous provider are cleared so they are not mixed with a new
                // search.
                VM.SearchResult?.Clear();
            }
        }
    }
}
