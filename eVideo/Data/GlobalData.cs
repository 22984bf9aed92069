/*
 * Keeps process-wide settings and helpers for the WPF front end. Init loads the app and sort
 * configs, points both FFmpeg libraries at the bundled binaries, seeds a tag history file, applies
 * a non-dark skin, opens the database and reads whether a password exists. ApplyConfigAsync pushes
 * Config into view models, pages, scanning, tag encoding and the scraper library, and Save writes
 * both configs back as JSON. The lock state sits in a static field that Init sets directly, while
 * the IsPrivateLock setter changes it only after a dialog or growl message.
 */
using eVideo.Data.Enum.Base;
using eVideo.Tools.Extension;
using eVideo.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SharpHook;
using SharpHook.Native;
using System;
using System.IO;
using System.Text.Json.Serialization;
using System.Windows;

namespace eVideo.Data
{
    /// <summary>
    /// 全局数据
    /// </summary>
    public static class GlobalData
    {
        public static void Init()
        {
            #region config

            string path;
            // If the file is empty, unreadable or malformed, the catch discards the exception, and
            // Config is filled with a default further down, so startup continues.
            if (File.Exists(Model.AppConfig.SavePath))
            {
                try
                {
                    string configJson = File.ReadAllText(Model.AppConfig.SavePath);
                    Config = string.IsNullOrEmpty(configJson) ? new Model.AppConfig() : JsonConvert.DeserializeObject<Model.AppConfig>(configJson);
                    // JsonConvert returns null for the text "null", so this guards that case too.
                    Config ??= new Model.AppConfig();
                }
                catch { }
            }

            if (File.Exists(Model.OrderByConfig.OrderByConfigSavePath))
            {
                try
                {
                    string orderByConfigJson = File.ReadAllText(Model.OrderByConfig.OrderByConfigSavePath);
                    OrderByConfig = string.IsNullOrEmpty(orderByConfigJson) ? new Model.OrderByConfig() : JsonConvert.DeserializeObject<Model.OrderByConfig>(orderByConfigJson);
                    OrderByConfig ??= new Model.OrderByConfig();
                }
                catch { }
            }

            // Covers the paths where a file is absent or its read threw, so every later step can
            // dereference Config and OrderByConfig without null checks.
            Config ??= new Model.AppConfig();
            OrderByConfig ??= new Model.OrderByConfig();
            OrderByConfig.InitOption();

            #endregion

            #region FFMpeg

            // GetFullPath normalizes the combined string into an absolute folder path, which both
            // FFmpeg wrappers below share.
            FFmpegFolderPath = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "\\FFmpeg\\x64");

            #region Unosquare.FFME.Library

            Unosquare.FFME.Library.FFmpegDirectory = FFmpegFolderPath;
            Unosquare.FFME.Library.EnableWpfMultiThreadedVideo = true;

            #endregion

            #region FFMpegCore

            // FFMpegCore runs the binaries from the same folder and decodes their output as UTF-8.
            FFMpegCore.GlobalFFOptions.Configure(new FFMpegCore.FFOptions() { BinaryFolder = FFmpegFolderPath, Encoding = System.Text.Encoding.UTF8 });

            #endregion

            #endregion

            #region Init json

            /*图书类型*/
            path = AppPathInfo.GetEditTagHistroyJson(EditTagType.BookGenre);
            // The genre history file is written only when absent, so a list saved there on an
            // earlier run survives later starts; its content is the default genre list as a JSON
            // string array.
            if (!File.Exists(path))
            {
                var configJson = JsonConvert.SerializeObject(GlobalConstValue.BookGenreDefault.Split('/'));
                Tools.Helper.IO.File.TryWrite(path, configJson, false);
                File.WriteAllText(path, configJson);
            }

            #endregion  

            #region style

            // Only a non-dark skin triggers UpdateSkin; the dark setting makes no skin call here.
            if (Config.Skin != Data.Enum.eSkinType.Dark)
            {
                (Application.Current as App).UpdateSkin(Config.Skin);
            }

            #endregion

            // The database must be initialized before MainDb is queried on the next line.
            Server.Db.InitializeDb(new Server.Models.Config.DbConfig());
            // Writes the backing field, not the property, so no dialog or growl appears; the app
            // starts locked whenever the user has a password.
            _IsPrivateLock = Server.Db.MainDb.UserIsHasPassword();

        }

        /// <summary>
        /// 应用配置
        /// </summary>
        /// <param name="oldConfig">旧配置</param>
        public static void ApplyConfigAsync(Model.AppConfig oldConfig = null)
        {

            ViewModelLocator.Instance.Main.OnPropertyChangedUI();

            #region 虚拟化滚动偏移数量

            // Accepted range is 1 to 5; any other value, such as 0 or 8, is rewritten to 1 in
            // Config while the view model keeps its current value.
            if (Config.VirtualizingScrollOffsetItemNumber > 0 && Config.VirtualizingScrollOffsetItemNumber <= 5)
                ViewModelLocator.Instance.Main.VirtualizingScrollOffsetItemNumber = Config.VirtualizingScrollOffsetItemNumber;
            else Config.VirtualizingScrollOffsetItemNumber = 1;

            #endregion

            #region 剧集视图模式

            // With a null oldConfig, oldConfig?.TvShowEpisodeViewMode is null and never equals the
            // current mode, so the first call applies both view modes and later calls apply only
            // changed ones; the details page may not exist yet, hence the null-conditional call.
            if (Config.TvShowEpisodeViewMode != oldConfig?.TvShowEpisodeViewMode)
            {
                GlobalTabPage.Instance.TvShowDetailsInfo?.SetEpisodeViewMode(Config.TvShowEpisodeViewMode);
            }

            #endregion

            #region 季视图模式

            if (Config.TvShowSeasonViewMode != oldConfig?.TvShowSeasonViewMode)
            {
                GlobalTabPage.Instance.TvShowDetailsInfo?.SetSeasonViewMode(Config.TvShowSeasonViewMode);
            }

            #endregion

            #region 视频详情页面显示相关推荐

            GlobalTabPage.Instance.MovieDetailsInfoPage.UIRecommendPanel.Visibility = Config.IsShowVideoDetailsPageRecommend ? Visibility.Visible : Visibility.Collapsed;
            GlobalTabPage.Instance.TvShowDetailsInfo.UIRecommendPanel.Visibility = Config.IsShowVideoDetailsPageRecommend ? Visibility.Visible : Visibility.Collapsed;

            #endregion

            #region 多线程扫描

            // The scan concurrency limit is taken straight from Config, with no range check here.
            MediaCenter.ScanClient.MaxTask = Config.ScanThreadMaxCount;

            #endregion

            #region 加载模式

            // Pagination controls are visible only in the All load mode.
            ViewModelLocator.Instance.PageVideoMainPanelViewModel.PaginationVisibility = Config.VideoMainPageLoadMode == VideoMainPageLoadMode.All ? Visibility.Visible : Visibility.Collapsed;

            #endregion

            #region 音乐专辑动画

            // With animation disabled, Begin followed by Pause holds the disk storyboard at its
            // starting frame; enabling it resumes from wherever it was paused.
            if (!Config.IsEnableMusicAnimation)
            {
                GlobalTabPage.Instance.MusicDetailsInfoPage?.storyboardDisk?.Begin();
                GlobalTabPage.Instance.MusicDetailsInfoPage?.storyboardDisk?.Pause();
            }
            else
            {
                GlobalTabPage.Instance.MusicDetailsInfoPage?.storyboardDisk?.Resume();
            }

            #endregion

            #region Mp3Tag编码

            try
            {
                if (!Config.MuiscMp3TagEncode.IsNothing())
                {
                    // Registering the code pages provider makes legacy encodings such as GBK
                    // available to GetEncoding on .NET Core.
                    System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

                    // An unknown encoding name throws, and the catch below falls back to UTF-8, so
                    // the tag encoding is set on every path.
                    ATL.Settings.DefaultTextEncoding = System.Text.Encoding.GetEncoding(Config.MuiscMp3TagEncode);
                }
                else
                {
                    ATL.Settings.DefaultTextEncoding = System.Text.Encoding.UTF8;
                }
            }
            catch { ATL.Settings.DefaultTextEncoding = System.Text.Encoding.UTF8; }

            #endregion

            #region API

            // A proxy is built only when enabled; otherwise null clears any earlier proxy.
            ScraperLib.Configuration.WebProxy = Config.IsUseProxy ? new System.Net.WebProxy(Config.ProxyAddress, Config.ProxyPort) : null;
            ScraperLib.Configuration.TMDB_ApiKey = string.IsNullOrWhiteSpace(Config.APIKEYtmdb) ? "YOUR_TMDB_API_KEY" : Config.APIKEYtmdb;
            ScraperLib.Configuration.TianApi_ApiKey = Config.APIKEYtianapi;
            ScraperLib.Configuration.Assrt_ApiKey = Config.APIAssrtToken;
            ScraperLib.Configuration.FanartTv_ApiKey = Config.APIKEYfanarttv;
            BaiDuApi.TranslateApi.API_ID = Config.APIKEYbaidutranslateid;
            BaiDuApi.TranslateApi.API_KEY = Config.APIKEYbaidutranslatekey;

            #endregion

            #region 重新刷新视频扫描页

            // A null oldConfig marks the first application, where no reload happens; afterwards a
            // change to either the load mode or the per-load count jumps the video list back to
            // page 1.
            if (oldConfig != null)
            {
                if (oldConfig.VideoMainPageLoadMode != Config.VideoMainPageLoadMode)
                {
                    ViewModelLocator.Instance.PageVideoMainPanelViewModel.JumpAsync(1);
                }
                if (oldConfig.VideoOnceLoadNumber != Config.VideoOnceLoadNumber)
                {
                    ViewModelLocator.Instance.PageVideoMainPanelViewModel.JumpAsync(1);
                }
            }

            #endregion

        }

        /// <summary>
        /// 应用和保存配置文件
        /// </summary>
        public static void Save()
        {
            #region AppConfig

            // Both files are overwritten in full; a write failure throws to the caller, and
            // OrderByConfig is not written if the first write fails.
            var configJson = JsonConvert.SerializeObject(Config);
            File.WriteAllText(Model.AppConfig.SavePath, configJson);

            #endregion

            #region OrderByConfig

            configJson = JsonConvert.SerializeObject(OrderByConfig);
            File.WriteAllText(Model.OrderByConfig.OrderByConfigSavePath, configJson);

            #endregion
        }

        /// <summary>
        /// 锁定且仅允许播放，且未弹窗提示
        /// </summary>
        internal static bool IsLockOnlyPlayAndTips()
        {
            // Returns true, after showing an info box, only when play-only private mode is on and
            // the app is currently locked.
            if (Config.IsPrivateOnlyPlay)
            {
                if (IsPrivateLock)
                {
                    HandyControl.Controls.MessageBox.Info("无权限操作！", "私密模式");

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 软件是否为私密模式
        /// </summary>
        internal static bool IsPrivateLock
        {
            get { return _IsPrivateLock; }
            set
            {
                // The dialog appears when no password exists or when unlocking a locked app; an
                // Unlock or Lock result commits the value, and any other result returns early
                // without a change notification. Otherwise a password is set and the request is
                // either a lock or an unlock of an app already unlocked, applied with a growl
                // message and no dialog.
                if (!Server.Db.MainDb.UserIsHasPassword() || (_IsPrivateLock && !value))
                {
                    //解锁程序
                    var view = new Window.PrivateValidateWindow()
                    {
                        Owner = Application.Current.MainWindow
                    };
                    view.ShowDialog();
                    switch (view.Result)
                    {
                        case Window.PrivateValidateWindow.Dialog.Unlock:
                            _IsPrivateLock = value;
                            break;
                        case Window.PrivateValidateWindow.Dialog.Lock:
                            _IsPrivateLock = value;
                            break;
                        default:
                            return;
                    }
                }
                else
                {
                    ShowMainWindowGrowlMessage("私密模式已锁定！", MessageboxImageType.Info);

                    _IsPrivateLock = value;
                }

                // Raised by name after either committing path.
                ViewModelLocator.Instance.Main.SetPropertyChanged("IsPrivateLock");
            }
        }
        private static bool _IsPrivateLock = false;

        /// <summary>
        /// 软件配置
        /// </summary>
        public static Model.AppConfig Config { get; set; }
        /// <summary>
        /// Music 配置
        /// </summary>
        public static Model.MusicConfig MusicConfig { get; set; }
        /// <summary>
        /// 排序配置
        /// </summary>
        public static Model.OrderByConfig OrderByConfig { get; set; }
        /// <summary>
        /// FFmpeg库直接目录
        /// </summary>
        public static string FFmpegFolderPath { get; set; }

        /// <summary>
        /// 获取应用主窗口
        /// </summary>
        /// <returns></returns>
        public static MainWindow GetMianWindow()
        {
            // Returns null if the main window is not a MainWindow instance.
            return Application.Current.MainWindow as MainWindow;
        }

        /// <summary>
        /// 展示主窗口弹窗消息
        /// </summary>
        /// <param name="content">内容</param>
        /// <param name="messageBox">消息模型</param>
        internal static void ShowMainWindowGrowlMessage(string content, MessageboxImageType messageBox)
        {
            // Invoke runs the growl synchronously on the UI thread, so this can be called from any
            // thread; the token routes each message to the main window's growl area, and
            // exceptions while showing it are discarded.
            Application.Current.Dispatcher.Invoke(delegate ()
            {
                try
                {
                    switch (messageBox)
                    {
                        case MessageboxImageType.Fatal: HandyControl.Controls.Growl.Fatal(content, GlobalConstValue.MainWindowGrowlMsgToken); break;
                        case MessageboxImageType.Success: HandyControl.Controls.Growl.Success(content, GlobalConstValue.MainWindowGrowlMsgToken); break;
                        case MessageboxImageType.Error: HandyControl.Controls.Growl.Error(content, GlobalConstValue.MainWindowGrowlMsgToken); break;
                        case MessageboxImageType.Waring: HandyControl.Controls.Growl.Warning(content, GlobalConstValue.MainWindowGrowlMsgToken); break;
                        case MessageboxImageType.Info: HandyControl.Controls.Growl.Info(content, GlobalConstValue.MainWindowGrowlMsgToken); break;
                        // Unlisted message types fall back to an Info growl.
                        default: HandyControl.Controls.Growl.Info(content, GlobalConstValue.MainWindowGrowlMsgToken); break;
                    }
                }
                catch { }

            });
        }

        /// <summary>
        /// 设置主窗口背景图
        /// </summary>
        /// <param name="imgPath">图片路径</param>
        /// <param name="isMainPage">主页显示图</param>
        /// <param name="isBlur">模糊</param>
        public static void SetMainWindowBackgroud(string imgPath, bool isMainPage = false, bool isBlur = false)
        {
            Application.Current.Dispatcher.Invoke(delegate ()
            {
                // The transition control is hidden while the image source and blur change and made
                // visible again at the end of the same dispatcher call.
                GetMianWindow().UIBackgroundTransitioning.Visibility = Visibility.Hidden;

                // The main page uses the configured background when enabled, otherwise none; other
                // pages use imgPath when that file exists and fall back to the main-page rule. For
                // example, a missing imgPath with IsShowMainBgmImg off gives an empty background.
                if (isMainPage)
                {
                    if (Config.IsShowMainBgmImg)
                    {
                        ViewModelLocator.Instance.Main.MainWindowImageBackground = Config.MainBgmImgPath;
                    }

                    else ViewModelLocator.Instance.Main.MainWindowImageBackground = "";
                }
                else if (File.Exists(imgPath))
                {
                    ViewModelLocator.Instance.Main.MainWindowImageBackground = imgPath;
                }
                else
                {
                    if (Config.IsShowMainBgmImg)
                    {
                        ViewModelLocator.Instance.Main.MainWindowImageBackground = Config.MainBgmImgPath;
                    }

                    else ViewModelLocator.Instance.Main.MainWindowImageBackground = "";
                }


                // Blur radius is 30 when requested or enabled in Config, else 0; the -200 top
                // margin applies only when isBlur is passed.
                ViewModelLocator.Instance.Main.MainWindowImageBackgroundBlur = isBlur || Config.IsEnableBlurMainBgmImg ? 30 : 0;
                ViewModelLocator.Instance.Main.MainWindowImageBackgroundMargin = isBlur ? new Thickness(0, -200, 0, 0) : new Thickness(0);

                GetMianWindow().UIBackgroundTransitioning.Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// 记录窗口大小
        /// </summary>
        /// <param name="window">窗口信息</param>
        public static void RegisterWindowSizeConfig(System.Windows.Window window)
        {
            if (window != null)
            {
                // One JSON file per window type name in the config folder, so all instances of a
                // window class share one stored size.
                var config = AppPathInfo.AppConfigFolder + window.GetType().Name + ".json";

                var windowSize = Tools.Helper.Json.ReadFile<Model.WindowSize>(config);
                if (windowSize != null)
                {
                    // Only positive stored dimensions override the window's size, so a zero value
                    // keeps the current one.
                    if (windowSize.Width > 0) window.Width = windowSize.Width;
                    if (windowSize.Height > 0) window.Height = windowSize.Height;
                }

                // Each call adds another Closing handler; it returns a maximized or minimized
                // window to Normal before reading Width and Height, then saves them.
                window.Closing += (o, e) =>
                {
                    if (window.WindowState != WindowState.Normal)
                    {
                        window.WindowState = WindowState.Normal;
                    }
                    Tools.Helper.Json.WriteFile(new Model.WindowSize { Height = window.Height, Width = window.Width }, config);
                };
            }
        }
    }
}
