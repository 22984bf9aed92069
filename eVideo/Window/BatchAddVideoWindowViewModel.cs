/*
 * Backs the batch-add window for one media type. It keeps the enabled scan folders, the scan
 * options and a TMDb switch, and hands them to a ScanVideo instance built on the window. The scan
 * commands first push the options through SetParam, then start a movie or TV-show scan over all
 * folders or over the selected rows. The invalid-media commands look up stored videos under the
 * chosen folders and list those whose file or directory no longer exists in a clean-up window.
 * TMDb can only be switched on after the test command has fetched a known movie.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.UserControl;
using ScraperLib;
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace eVideo.Window
{
    public class BatchAddVideoWindowViewModel : ObservableObject
    {
        public BatchAddVideoWindowViewModel(BatchAddVideoWindow view, MediaType mediaType)
        {
            View = view;
            MediaType = mediaType;
            // The scanner is created once here and reused by every scan command and by the TMDb
            // test, which may attach a scraper client to it.
            ScanVideoClien = new ScanVideo(View);
            // Only enabled folders are kept; a null result from the folder manager becomes an
            // empty list, so the scan commands' count checks still work.
            Folders = new ObservableCollection<Data.Model.FolderManagerItem>(FolderManager.GetFolderManagerItems(MediaType)?.Where(i => i.IsEnable)?.ToList() ?? new List<Data.Model.FolderManagerItem>());
        }
        public BatchAddVideoWindow View { get; set; }
        public MediaType MediaType { get; set; }
        private ObservableCollection<Data.Model.FolderManagerItem> _Folders;
        public ObservableCollection<Data.Model.FolderManagerItem> Folders
        {
            get => _Folders;
            set
            {
                _Folders = value;
                OnPropertyChanged("Folders");
            }
        }
        public ICommand FolderManagerCommand => new Lazy<RelayCommand>(() => new RelayCommand(GetFolder)).Value;
        /// <summary>
        /// 管理目录
        /// </summary>
        private void GetFolder()
        {
            // The manager dialog is modal, so the folder list is refreshed only after it closes.
            var _view = new VideoFolderManagerWindow(MediaType) { Owner = View };
            _view.ShowDialog();
            Folders = _view.Folders;
            // Reloading with the enabled filter replaces the list just taken from the dialog, so
            // the window shows only enabled folders.
            Folders = new ObservableCollection<Data.Model.FolderManagerItem>(FolderManager.GetFolderManagerItems(MediaType)?.Where(i => i.IsEnable)?.ToList() ?? new List<Data.Model.FolderManagerItem>());
        }

        #region 扫描设置项
        private bool _IsIgnoreKeyt;
        public bool IsIgnoreKeyt
        {
            get => _IsIgnoreKeyt;
            set
            {
                _IsIgnoreKeyt = value;
                OnPropertyChanged("IsIgnoreKeyt");
            }
        }
        private string _IgnoreKey;
        public string IgnoreKey
        {
            get => _IgnoreKey;
            set
            {
                _IgnoreKey = value;
                OnPropertyChanged("IgnoreKey");
            }
        }
        private bool _IsIgnoreFileSize;
        public bool IsIgnoreFileSize
        {
            get => _IsIgnoreFileSize;
            set
            {
                _IsIgnoreFileSize = value;
                OnPropertyChanged("IsIgnoreFileSize");
            }
        }
        private double _IgnoreFileSize;
        public double IgnoreFileSize
        {
            get => _IgnoreFileSize;
            set
            {
                _IgnoreFileSize = value;
                OnPropertyChanged("IgnoreFileSize");
            }
        }
        private bool _IsEnableTmdb;
        /// <summary>
        /// Set only by a successful TMDb test and never cleared, so once true the test command
        /// returns at once.
        /// </summary>
        bool IsTmdbConnectSuccess;
        public bool IsEnableTmdb
        {
            get => _IsEnableTmdb;
            set
            {
                // Turning TMDb on or off is silently ignored until a connection test has passed,
                // and no change notification is raised in that case.
                if (!IsTmdbConnectSuccess)
                    return;
                _IsEnableTmdb = value;
                OnPropertyChanged("IsEnableTmdb");
            }
        }
        private string _TmdbSuccessTips = "请测试连接后启用";
        public string TmdbSuccessTips
        {
            get => _TmdbSuccessTips;
            set
            {
                _TmdbSuccessTips = value;
                OnPropertyChanged("TmdbSuccessTips");
            }
        }
        public ICommand TestTmdbConnectCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
        {
            if (IsTmdbConnectSuccess)
                return;
            try
            {
                // The scraper client is created on first test with TMDb as provider, using the
                // movie or TV-show type that matches this window.
                if (ScanVideoClien.ScraperClient == null)
                {
                    ScanVideoClien.ScraperClient = new ScraperClient(MediaType == MediaType.Movie ? ScraperMediaType.Movie : ScraperMediaType.TVShow);
                    ScanVideoClien.ScraperClient.ScraperServerProvider = ScraperServerProvider.TMDb;
                }
                // Searches a fixed title and takes the result from 2004; if none matches,
                // FirstOrDefault passes null to GetMovie, and any exception is shown by the catch
                // below.
                var test = ScanVideoClien.ScraperClient.GetMovie(ScanVideoClien.ScraperClient.SearchMovie("功夫").FirstOrDefault(i => i.Year == "2004"));
                if (test != null)
                {
                    if (test.TMDbId.Length > 0)
                    {
                        // The flag must be set before IsEnableTmdb, because that setter drops
                        // assignments while the flag is false.
                        IsTmdbConnectSuccess = true;
                        IsEnableTmdb = true;
                        TmdbSuccessTips = "连接TMDB成功";
                    }
                }
            }
            catch (System.Exception error)
            {
                HandyControl.Controls.MessageBox.Error(error.GetAllMessages());
            }
        })).Value;
        #endregion

        #region 开始扫描
        public ScanVideo ScanVideoClien { get; set; }
        public ICommand BeginScanCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
        {
            // A null and an empty folder list both stop here with a prompt.
            if (Folders?.Any() != true)
            {
                HandyControl.Controls.MessageBox.Info("请添加需要扫描的目录。");
                return;
            }
            // Options are pushed into the scanner before each run, so changes made since the last
            // scan take effect.
            SetParam();
            if (MediaType == MediaType.Movie)
                ScanVideoClien.StarMovie(Folders.ToList());
            else
                ScanVideoClien.StarTvShow(Folders.ToList());
        })).Value;

        public ICommand BeginScanSelectedCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>(list =>
        {
            // Selected rows arrive from the view as a non-generic IList and are cast to folder
            // items; an empty or null selection stops with the same prompt.
            if (list == null || list.Count <= 0)
            {
                HandyControl.Controls.MessageBox.Info("请添加需要扫描的目录。");
                return;
            }
            SetParam();
            if (MediaType == MediaType.Movie)
                ScanVideoClien.StarMovie(list.Cast<Data.Model.FolderManagerItem>().ToList());
            else
                ScanVideoClien.StarTvShow(list.Cast<Data.Model.FolderManagerItem>().ToList());
        })).Value;

        #endregion

        #region 扫描无效的影视媒体
        public ICommand BeginScanInvalidCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
        {
            ScanInvalidVideos(Folders?.ToList());
        })).Value;

        public ICommand BeginScanInvalidSelectedCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>(list =>
        {
            ScanInvalidVideos(list?.Cast<Data.Model.FolderManagerItem>()?.ToList());
        })).Value;

        /// <summary>
        /// Runs as async void from a command, so nothing awaits it; the window is disabled while
        /// the cancel dialog runs the lookup.
        /// </summary>
        public async void ScanInvalidVideos(List<Data.Model.FolderManagerItem> folders)
        {
            if (folders?.Any() != true)
            {
                HandyControl.Controls.MessageBox.Info("请添加需要扫描的目录。");
                return;
            }
            var videos = new List<Video>();
            View.IsEnabled = false;
            await Dialog.ShowCancelDialogAsync(cancel =>
            {
                // Maps the window's media type to the stored video type, which drives both the
                // query filter and the existence check below.
                VideoDBType videoDBType = MediaType == MediaType.Movie ? VideoDBType.Movie : VideoDBType.TVShow;
                foreach (var folder in folders)
                {
                    // For each folder, stored videos whose path starts with the folder path are
                    // loaded with only ID, path, type and name, and each is checked with the
                    // cancel token passed through.
                    MainDb.ORM.Queryable<Video>().Where(i => i.VideoType == videoDBType && i.Path.StartsWith(folder.FolderPath)).Select(i => new Video()
                    {
                        ID = i.ID,
                        Path = i.Path,
                        VideoType = i.VideoType,
                        Name = i.Name
                    }).ForEach(item =>
                    {
                        switch (videoDBType)
                        {
                            case VideoDBType.Movie:
                                // Movies are stored as file paths, so a missing file marks the
                                // entry invalid.
                                if (!File.Exists(item.Path))
                                    videos.Add(item);
                                break;
                            case VideoDBType.TVShow:
                                // TV shows are stored as directory paths, so the directory is
                                // checked instead.
                                if (!Directory.Exists(item.Path))
                                    videos.Add(item);
                                break;
                        }
                    }, 300, cancel);
                }
            }, View, "正在扫描，请稍后！");
            // Re-enabled once the dialog ends, whether it finished or was cancelled; videos found
            // before a cancel are still shown.
            View.IsEnabled = true;
            if (videos.Count > 0)
            {
                //失效
                var window = new ToolVideoCleanWindow(WindowCleanMode.Invalid) { Owner = View };
                // The clean-up window opens in invalid mode with its UIStar element collapsed and
                // the found videos preloaded.
                window.UIStar.Visibility = Visibility.Collapsed;
                window.VM.Videos = new ObservableCollection<Video>(videos);
                window.ShowDialog();
            }
            else
                HandyControl.Controls.MessageBox.Success("扫描完成，未发现失效的影视！");
        }
        #endregion

        #region 工具
        private void SetParam()
        {
            //设置参数
            ScanVideoClien.SetParam(IsEnableTmdb, IsIgnoreKeyt == true && IgnoreKey.IsNothing() == false ? IgnoreKey.Split('/', System.StringSplitOptions.RemoveEmptyEntries) : null, (IsIgnoreFileSize == true && IgnoreFileSize > 0 ? (long)(IgnoreFileSize * 1024 * 1024) : 0));
        }
        #endregion
    }
}
