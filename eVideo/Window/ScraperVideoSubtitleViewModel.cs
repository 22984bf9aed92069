/*
 * Provides the state and commands behind a subtitle search-and-download window for one video. The
 * constructor creates a subtitle-type ScraperClient, fills the provider list from it and picks a
 * default download folder from the video's path. A search runs under a wait dialog and publishes
 * results through the dispatcher. A download runs under a cancel dialog that resolves the
 * subtitle's URL, asks before overwriting, and saves into DownLoadPath. Both search and download
 * depend on the shared ScraperClient, and downloading also needs DownLoadPath to point at an
 * existing folder.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Server.Models;
using eVideo.Data.Model;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using HandyControl.Controls;
using HandyControl.Expression.Media;
using ScraperLib;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using MessageBox = HandyControl.Controls.MessageBox;
using Dialog = eVideo.UserControl.Dialog;

namespace eVideo.Window
{
    public class ScraperVideoSubtitleViewModel : ObservableRecipient
    {
        private ObservableCollection<string> _ComboBoxList;


        public ScraperVideoSubtitleViewModel(Video video, ScraperVideoSubtitleWindow view)
        {
            // The client's ScraperCollection is read again below to build the provider names, so
            // it must be created before ComboBoxList is filled.
            ScraperClient = new ScraperClient(ScraperLib.Model.Enums.ScraperMediaType.SubTitle);
            if (video != null)
            {
                // If Path is a directory it is used as is; otherwise its parent is used, so
                // "D:\Movies\a.mkv" gives "D:\Movies". With a null video, DownLoadPath stays null
                // and downloads are refused until a folder is chosen.
                DownLoadPath = Directory.Exists(video.Path) ? video.Path : Path.GetDirectoryName(video.Path);
            }

            View = view;
            ComboBoxList = new ObservableCollection<string>(ScraperClient.ScraperCollection.Select(i => i.ScraperProviderName));
        }

        public ScraperVideoSubtitleWindow View { get; set; }
        public ScraperClient ScraperClient { set; get; }


        public ObservableCollection<string> ComboBoxList
        {
            get => _ComboBoxList;
            set
            {
                _ComboBoxList = value;
                OnPropertyChanged(nameof(ComboBoxList));
            }
        }


        /// <summary>
        /// Every expression-bodied command here wraps its command in a new Lazy on each read, so
        /// each read of the property returns a new command. This one only writes the chosen
        /// provider name to the console.
        /// </summary>
        public ICommand SetScraperServerProviderCommand => new Lazy<RelayCommand<string>>(() => new RelayCommand<string>(
            (param) =>
            {
                Console.WriteLine(param);
            })).Value;

        private string _DownLoadPath;

        public string DownLoadPath
        {
            get => _DownLoadPath;
            set
            {
                _DownLoadPath = value;
                OnPropertyChanged(nameof(DownLoadPath));
            }
        }

        private ObservableCollection<Subtitle> _SearchResult;

        public ObservableCollection<Subtitle> SearchResult
        {
            get => _SearchResult;
            set
            {
                _SearchResult = value;
                OnPropertyChanged(nameof(SearchResult));
            }
        }


        public ICommand SearchCommand => new Lazy<RelayCommand<string>>(() => new RelayCommand<string>(
            (param) =>
            {
                // A blank or whitespace keyword stops the search before any old results are
                // discarded.
                if (string.IsNullOrWhiteSpace(param))
                {
                    MessageBox.Info("关键词不能为空");
                    return;
                }
                else
                {
                    // Old results are cleared and dropped before the wait dialog opens, so the
                    // list is empty while the search runs and stays empty if it fails.
                    SearchResult?.Clear();
                    SearchResult = null;
                }


                Dialog.ShowWaitDialog(() =>
                {
                    try
                    {
                        var res = ScraperClient.SearchSubtitle(param);
                        if (res?.Count > 0)
                        {
                            // The new collection is assigned through the application dispatcher,
                            // so the bound list is replaced on the UI thread.
                            System.Windows.Application.Current.Dispatcher.Invoke(
                                () => { SearchResult = new ObservableCollection<Subtitle>(res); });
                        }
                        else
                        {
                            // This covers both a null result and an empty one.
                            MessageBox.Info("未找到相关数据");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any search exception ends as an error message box with every message
                        // gathered by GetAllMessages, rather than propagating.
                        MessageBox.Error(ex.GetAllMessages());
                    }
                }, this.View, AppConfig.Language.GetTranslation("ProgressDialog.Waiting.Search"));
            })).Value;

        public ICommand DownLoadCommand => new Lazy<RelayCommand<Subtitle>>(() => new RelayCommand<Subtitle>(
            (param) =>
            {
                // The folder is checked before the selection, so a missing folder is reported even
                // when no subtitle is selected.
                if (!Directory.Exists(DownLoadPath))
                {
                    MessageBox.Info("请设置下载目录后进行下载");
                    return;
                }
                if (param == null)
                {
                    MessageBox.Info("请选择需要下载的字幕后继续");
                    return;
                }
                Dialog.ShowCancelDialog(cancel =>
                {
                    // Cancelling the dialog cancels the token sources of both the web helper's
                    // client and the scraper's client.
                    cancel.Token.Register(() =>
                    {
                        //网页下载已取消
                        NetWebHelper.HttpClient.CancellationTokenSource.Cancel();
                        //刮削下载已取消
                        ScraperClient.HttpClient.CancellationTokenSource.Cancel();
                    });

                    try
                    {
                        var downloadSub = ScraperClient.GetSubtitle(param);

                        // GetSubtitle resolves the link; a blank DownloadUrl ends the download
                        // with a message.
                        if (string.IsNullOrWhiteSpace(downloadSub.DownloadUrl))
                        {
                            MessageBox.Info("该字幕下载地址已失效");
                            return;
                        }
                        var uri = new Uri(downloadSub.DownloadUrl);
                        // The file name comes from the decoded URL path, so
                        // ".../subs/My%20Movie.srt" gives "My Movie.srt".
                        var fileName = Path.GetFileName(System.Web.HttpUtility.UrlDecode(uri.AbsolutePath));

                        var savePath = Path.Combine(DownLoadPath, fileName);
                        // This overwrite check uses the name taken from the URL; answering No
                        // stops before anything is downloaded.
                        if (File.Exists(savePath))
                        {
                            if (MessageBox.Show("文件" + fileName + "已存在，操作将覆盖文件，是否继续？", "已存在",
                                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                            {
                                return;
                            }
                        }

                        // savePath is replaced by the out value of DownloadFile, and the messages
                        // below show only fileName.
                        if (NetWebHelper.HttpClient.DownloadFile(downloadSub.DownloadUrl, DownLoadPath, out savePath))
                        {
                            MessageBox.Success($"{fileName}\n下载完毕！");
                        }
                        else
                        {
                            MessageBox.Error($"{fileName}\n下载失败！");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from resolving, parsing or downloading all end in this one
                        // error box.
                        MessageBox.Error(ex.GetAllMessages(), "下载失败");
                    }
                }, View, "正在下载字幕，请稍后！");
            })).Value;


        public ICommand SelectDownLoadPathCommand => new Lazy<RelayCommand>(() => new RelayCommand(
            () =>
            {
                // DownLoadPath changes only when the folder dialog reports success, so a cancelled
                // dialog keeps the previous folder.
                if (DialogHelper.ShowFolderDialog(out var path, "选择文件夹"))
                {
                    DownLoadPath = path;
                }
            })).Value;

        public ICommand OpenFolderCommand => new Lazy<RelayCommand>(() => new RelayCommand(
            () =>
            {
                // Nothing happens when the folder does not exist, which includes a null
                // DownLoadPath.
                if (Directory.Exists(DownLoadPath))
                {
                    ProcessStartHelper.Run(DownLoadPath, true);
                }
            })).Value;
    }
}
