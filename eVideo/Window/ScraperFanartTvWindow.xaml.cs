/*
 * Lets the user look up artwork URLs for one video on fanart.tv and save either the selected image
 * or every image of each category into folders beside the video. The constructor seeds the
 * movie/TV choice and the ID from the video and binds seven list boxes to seven string
 * collections. The scrape button empties those collections and refills them by reading named array
 * properties of the client's result through reflection. Both download buttons run inside a cancel
 * dialog, and cancelling also cancels the shared HTTP client's token source. Images go to an
 * Images subfolder named after the category, under the video's folder.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.Server.Models;
using HandyControl.Controls;
using ScraperLib;
using ScraperLib.Model.FanartTv;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Window
{
    /// <summary>
    /// ScraperFanartTvWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScraperFanartTvWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// Source of the initial type and ID and, through Path and IsCollection, of the folder that
        /// downloads are written to.
        /// </summary>
        private Server.Models.Video Video { get; set; }

        /// <summary>
        /// Each collection is the ItemsSource of one list box, set in the constructor, so Clear and
        /// Add show up in the UI directly; one collection can collect URLs from several result
        /// properties.
        /// </summary>
        public ObservableCollection<string> ImagesPoster { get;set; }=new ObservableCollection<string> (); 
        public ObservableCollection<string> ImagesThumb { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> ImagesLogo { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> ImagesBanner { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> ImagesFanart { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> ImagesClearart { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> ImagesDisc { get; set; } = new ObservableCollection<string>();

        public ScraperFanartTvWindow(Server.Models.Video video)
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
            Video = video;
            UIMovieRadioBtn.IsChecked = video.VideoType== VideoDBType.Movie;
            UITvRadioBtn.IsChecked = video.VideoType== VideoDBType.TVShow;
            // Any type other than Movie takes the TVDB value, and in that case neither radio
            // button is checked unless the type is TVShow.
            UIIdTextBox.Text = video.VideoType== VideoDBType.Movie?video.TMDB:video.TVDB;
            // A single client per window, built with the configured API key and reused by every
            // scrape.
            FanartTvClient = new FanartTvClient(GlobalData.Config.APIKEYfanarttv);
            UIListBoxPoster.ItemsSource = ImagesPoster;
            UIListBoxBanner.ItemsSource = ImagesBanner;
            UIListBoxClearart.ItemsSource = ImagesClearart;
            UIListBoxDisc.ItemsSource = ImagesDisc;
            UIListBoxFanart.ItemsSource = ImagesFanart;
            UIListBoxLogo.ItemsSource = ImagesLogo;
            UIListBoxThumbnail.ItemsSource = ImagesThumb;
        }

        private void UIBeginScraperBtn_Click(object sender, RoutedEventArgs e)
        {
            // An ID is required; the message names TVDB or TMDB depending on which radio button is
            // checked at click time.
            if (string.IsNullOrWhiteSpace(UIIdTextBox.Text))
            {
                if (UITvRadioBtn.IsChecked == true)
                    HandyControl.Controls.MessageBox.Info("刮削图集需要在附加信息填入TVDB，推荐使用TMDB刮削获取ID后进行刮削图像。\n或从 thetvdb.com 查询ID填入", null);
                else
                    HandyControl.Controls.MessageBox.Info("刮削图集需要在附加信息填入TMDB，推荐使用TMDB刮削获取ID后进行刮削图像。\n或从 themoviedb.org 查询ID填入", null);
                return;
            }
            // Clearing before the request means a failed lookup leaves the lists empty or partly
            // filled rather than showing the previous results.
            ImagesPoster.Clear();
            ImagesThumb.Clear();
            ImagesLogo.Clear();
            ImagesBanner.Clear();
            ImagesFanart.Clear();
            ImagesClearart.Clear();
            ImagesDisc.Clear();
            try
            {
                // Only IsChecked == true selects the TV lookup, so when neither button is checked
                // the movie lookup runs.
                if (UITvRadioBtn.IsChecked == true)
                {
                    var images = FanartTvClient.GetTvImages(UIIdTextBox.Text);
                    // nameof yields the property name string that AddImageUrl looks up by
                    // reflection, so it must match the result type's property exactly; call order
                    // sets the order within a collection, here series posters before season
                    // posters.
                    AddImageUrl(ImagesPoster,images, nameof(images.tvposter));
                    AddImageUrl(ImagesPoster,images, nameof(images.seasonposter));
                    AddImageUrl(ImagesThumb,images, nameof(images.showbackground));
                    AddImageUrl(ImagesThumb,images, nameof(images.tvthumb));
                    AddImageUrl(ImagesThumb,images, nameof(images.seasonthumb));
                    AddImageUrl(ImagesBanner,images, nameof(images.tvbanner));
                    AddImageUrl(ImagesBanner,images, nameof(images.seasonbanner));
                    AddImageUrl(ImagesLogo,images, nameof(images.clearlogo));
                    AddImageUrl(ImagesLogo,images, nameof(images.hdtvlogo));
                    AddImageUrl(ImagesClearart,images, nameof(images.clearart));
                    AddImageUrl(ImagesClearart, images, nameof(images.hdclearart));
                    AddImageUrl(ImagesClearart,images, nameof(images.characterart));
                }
                else
                {
                    var images = FanartTvClient.GetMovieImages(UIIdTextBox.Text);
                    AddImageUrl(ImagesPoster, images, nameof(images.movieposter));
                    AddImageUrl(ImagesThumb, images, nameof(images.moviebackground));
                    AddImageUrl(ImagesThumb, images, nameof(images.moviethumb));
                    AddImageUrl(ImagesLogo, images, nameof(images.hdmovielogo));
                    AddImageUrl(ImagesLogo, images, nameof(images.movielogo));
                    AddImageUrl(ImagesBanner, images, nameof(images.moviebanner));
                    AddImageUrl(ImagesFanart, images, nameof(images.tvposter));
                    AddImageUrl(ImagesClearart, images, nameof(images.hdmovieclearart));
                    AddImageUrl(ImagesClearart, images, nameof(images.movieart));
                    AddImageUrl(ImagesDisc, images, nameof(images.moviedisc));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the request or from reading the result is reported with all
                // nested messages; collections keep whatever was added before it.
                HandyControl.Controls.MessageBox.Info("搜索失败\n" + ex.GetAllMessages(), null);
                return;
            }
        }

        /// <summary>
        /// Finds the property named GetPropertieName on the result, casts its value to
        /// System.Array, and for each element reads a property called "url" by reflection. A
        /// missing property, a null value or a non-array yields nothing. Blank URLs are skipped, so
        /// an array of three items where one has an empty url adds two entries.
        /// </summary>
        private void AddImageUrl(ObservableCollection<string> images, object type, string GetPropertieName)
        {
            var results = type.GetType().GetProperty(GetPropertieName)?.GetValue(type) as System.Array;
            if (results?.Length > 0)
            {
                for (int i = 0; i < results.Length; i++)
                {
                    var item = results.GetValue(i);
                    var url = item.GetType()?.GetProperty("url")?.GetValue(item)?.ToString();
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        images.Add(url);
                    }
                }
            }
        }

        private FanartTvClient FanartTvClient { get; set; }

        /// <summary>
        /// Downloads at most one file per category: the item currently selected in each list box.
        /// </summary>
        private void UIDownloadSelectImageBtn_Click(object sender, RoutedEventArgs e)
        {
            UserControl.Dialog.ShowCancelDialog((cancal) =>
            {
                var cancellationToken = cancal.Token;
                // Linking the dialog's token to the shared HttpClient's token source aborts a
                // download already in progress, not just the remaining steps.
                cancellationToken.Register(() =>
                {
                    NetWebHelper.HttpClient.CancellationTokenSource.Cancel();
                });
                // Categories run in this fixed order, and the checks between them make a cancel
                // skip the remaining categories and the success message.
                DownloadImage(UIListBoxPoster,"Poster");
                if (cancal.IsCancellationRequested)
                    return;
                DownloadImage(UIListBoxBanner, "Banner");
                if (cancal.IsCancellationRequested)
                    return;
                DownloadImage(UIListBoxClearart, "Clearart");
                if (cancal.IsCancellationRequested)
                    return;
                DownloadImage(UIListBoxDisc, "Disc");
                if (cancal.IsCancellationRequested)
                    return;
                DownloadImage(UIListBoxLogo, "Logo");
                if (cancal.IsCancellationRequested)
                    return;
                DownloadImage(UIListBoxThumbnail, "Thumb");
                if (cancal.IsCancellationRequested)
                    return;
                DownloadImage(UIListBoxFanart, "Fanart");
                HandyControl.Controls.MessageBox.Success("下载完成！", null);
            }, this, "正在下载，请稍等！");
        }

        /// <summary>
        /// Downloads every URL in every collection, updating the dialog title before each category.
        /// </summary>
        private void UIDownloadAllImageBtn_Click(object sender, RoutedEventArgs e)
        {
            UserControl.Dialog.ShowCancelDialog((cancel, title) =>
            {
                var cancellationToken = cancel.Token;
                cancellationToken.Register(() =>
                {
                    NetWebHelper.HttpClient.CancellationTokenSource.Cancel();
                });

                title.SetTitle("正在下载封面");
                // If a subfolder cannot be created that category is skipped and the next one still
                // runs.
                if (CreateImagesSubFolder("Poster", out string folder))
                {
                    // The token source is passed in so the loop can stop between files.
                    DownloadImage(ImagesPoster, folder, cancel);
                }
                if (cancel.IsCancellationRequested)
                    return;

                title.SetTitle("正在下载背景缩略图");
                if (CreateImagesSubFolder("Thumb", out folder))
                {
                    DownloadImage(ImagesThumb, folder, cancel);
                }
                if (cancel.IsCancellationRequested)
                    return;

                title.SetTitle("正在下载横幅");
                if (CreateImagesSubFolder("Banner", out folder))
                {
                    DownloadImage(ImagesBanner, folder, cancel);
                }
                if (cancel.IsCancellationRequested)
                    return;

                title.SetTitle("正在下载艺术图");
                if (CreateImagesSubFolder("Clearart", out folder))
                {
                    DownloadImage(ImagesClearart, folder, cancel);
                }
                if (cancel.IsCancellationRequested)
                    return;

                title.SetTitle("正在下载光盘封面");
                if (CreateImagesSubFolder("Disc", out folder))
                {
                    DownloadImage(ImagesDisc, folder, cancel);
                }
                if (cancel.IsCancellationRequested)
                    return;

                title.SetTitle("正在下载Logo标志");
                if (CreateImagesSubFolder("Logo", out folder))
                {
                    DownloadImage(ImagesLogo, folder, cancel);
                }
                if (cancel.IsCancellationRequested)
                    return;

                title.SetTitle("正在下载同人画");
                if (CreateImagesSubFolder("Fanart", out folder))
                {
                    DownloadImage(ImagesFanart, folder, cancel);
                }
                HandyControl.Controls.MessageBox.Success("下载完成！", null);
            }, this);
        }

        /// <summary>
        /// 创建图片资源文件夹
        /// </summary>
        /// <param name="folder">图片资源文件夹</param>
        /// <returns>是否创建成功</returns>
        private bool CreateImagesFolder(out string folder)
        {
            try
            {
                // A collection's Path is already a folder; for a single file the parent directory
                // of the file is used.
                folder = Video.IsCollection?Video.Path:Path.GetDirectoryName(Video.Path);
                Directory.CreateDirectory(folder + "\\Images\\");
                return true;
            }
            catch
            {

            }
            // Any exception while resolving or creating the folder ends here, giving false and an
            // empty path.
            folder = "";
            return false;
        }

        /// <summary>
        /// 创建图片资源文件夹
        /// </summary>
        /// <param name="folderName">子文件夹</param>
        /// <param name="folder">图片资源文件夹</param>
        /// <returns>是否创建成功</returns>
        private bool CreateImagesSubFolder(string folderName, out string folder)
        {
            try
            {
                // Same base folder rule as CreateImagesFolder; the returned path ends with a
                // separator so callers can pass it as a target folder.
                var dir= Video.IsCollection ? Video.Path : Path.GetDirectoryName(Video.Path);
                folder = dir + "\\Images\\\\" + folderName + "\\";
                // CreateDirectory also creates missing parent folders and does nothing when the
                // folder exists, so repeated downloads reuse it.
                Directory.CreateDirectory(folder);
                return true;
            }
            catch
            {

            }
            folder = "";
            return false;
        }

        private void UIOpenFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            Video.OpenFolder();
        }

        private void DownloadImage(System.Windows.Controls.ListBox listBox, string subFoldedrName)
        {
            string url = "";
            // SelectedItem is read through the application dispatcher so the read happens on the
            // UI thread even when this runs from another thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                url = listBox.SelectedItem?.ToString() ?? "";
            });
            // With no selection the condition short-circuits, so neither a folder is created nor a
            // request made.
            if (!string.IsNullOrEmpty(url) && CreateImagesSubFolder(subFoldedrName, out string folder))
            {
                // The file name is chosen by DownloadFile; its out value is not used here.
                NetWebHelper.HttpClient.DownloadFile(url, folder, out _);
            }
        }

        internal static void DownloadImage(ObservableCollection<string> images, string folderPath, CancellationTokenSource cancellationToken)
        {
            foreach (var url in images)
            {
                // Checked before each URL, so a cancel takes effect at the next file; stopping the
                // file in progress relies on the HttpClient's own token source.
                if (cancellationToken.IsCancellationRequested)
                    return;
                NetWebHelper.HttpClient.DownloadFile(url, folderPath, out _);
            }
        }
    }
}
