/*
 * Holds the application's user settings as one mutable object: window size and skin, page sizes
 * for each library view, display toggles, scan and scraping options, external program paths, proxy
 * settings, default scraper providers and service keys. Almost every member is a plain
 * auto-property with an initializer default, and none of those raise change notification; only
 * BookCustomOpenTypeList notifies when it is replaced. Clone gives a shallow copy of the whole
 * set. CustomFileOpenTypeItem describes one custom "open with" entry: a caption, the extensions it
 * handles and the program path, each of which notifies on every assignment.
 */
using System;
using eVideo.Data.Enum;
using System.Collections.ObjectModel;
using HandyControl.Tools.Extension;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using System.Windows.Controls;
using eVideo.Data.Enum.Base;
using ScraperLib.Model.Enums;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Input;
using LiteDB;
using HandyControl.Controls;

namespace eVideo.Data.Model;


public class AppConfig : ObservableRecipient, ICloneable
{

    /// <summary>
    /// Besides the property initializers, nothing runs here, so an instance built through this
    /// constructor starts fully at the defaults below, and a deserializer that fills only the keys
    /// it finds leaves every other setting at those defaults.
    /// </summary>
    public AppConfig()
    {

    }

    /// <summary>
    /// Static, so it belongs to no instance and is not copied by Clone; plain string concatenation
    /// puts no separator between the folder value and the file name.
    /// </summary>
    public static readonly string SavePath = AppPathInfo.AppConfigFolder + "AppConfig.json";

    /// <summary>
    /// 界面文字
    /// </summary>
    public static readonly Tools.Language.AppLanguage Language = new();

    public PageCode StartupPage { set; get; } = PageCode.VideoLib;

    public eSkinType Skin { set; get; } = eSkinType.Dark;

    public Double MainWindowBackgroundOpacity { set; get; } = 1.0;

    /// <summary>
    /// The 1200 by 738 size applies only until a stored value replaces it.
    /// </summary>
    public Double MainWindowWidth { set; get; } = 1200.0;

    public Double MainWindowHeight { set; get; } = 738.0;

    public bool IsLimitMainPageMaxWidth { set; get; }

    public bool IsEnableBlurWindow { set; get; }

    public bool IsEnableBlurMainBgmImg { set; get; }

    /// <summary>
    /// Null until assigned, like every string setting here that has no initializer.
    /// </summary>
    public string MainBgmImgPath { set; get; }

    public bool IsShowMainBgmImg { set; get; }

    /// <summary>
    /// Defaults to 3; nothing in this class enforces a lower or upper bound.
    /// </summary>
    public int ScanThreadMaxCount { set; get; } = 3;

    /// <summary>
    /// 视频主页分页数目
    /// </summary>
    public int VideoOnceLoadNumber { set; get; }  = 60;

    /// <summary>
    /// 视频主页分页滚动偏移量显示项目数
    /// </summary>
    public int VirtualizingScrollOffsetItemNumber { set; get; } = 1;

    /// <summary>
    /// 演职人员主页分页数目
    /// </summary>
    public int PersonOnceLoadNumber { set; get; } = 36;

    /// <summary>
    /// 系列主页分页数目
    /// </summary>
    public int SeriesOnceLoadNumber { set; get; } = 36;

    /// <summary>
    /// 视频合集主页分页数目
    /// </summary>
    public int VideoCollecitonOnceLoadNumber { set; get; } = 30;

    /// <summary>
    /// 是否在每部视频主页项目上显示评分。
    /// </summary>
    public bool IsShowVideoViewItemGrade { set; get; }

    /// <summary>
    /// 是否在每部视频主页项目上显示(1080P/4K)。
    /// </summary>
    public bool IsShowVideoViewItemPixel { set; get; }

    public bool IsVideoLibAutoUnionSeries { set; get; }

    /// <summary>
    /// 是否在每部视频主页项目上显示评分，默认显示。
    /// </summary>
    public bool IsShowVideoViewItemRating { get; set; } = true;

    /// <summary>
    /// 是否在电视节目每季每集项目上显示季或集标识，默认显示。
    /// </summary>
    public bool IsShowVideoViewItemTvShowTag { get; set; } = true;

    /// <summary>
    /// 是否在每部图书主页项目上的扩展名，默认显示。
    /// </summary>
    public bool IsShowBookViewItemExtension { get; set; } = true;

    /// <summary>
    /// 是否在每部图书主页项目上显示评分，默认显示。
    /// </summary>
    public bool IsShowBookViewItemRating { get; set; } = true;

    /// <summary>
    /// 是否启用视频库子栏目上方的工具栏，默认启用。
    /// </summary>
    public bool IsShowVideoLibChannelToolBar { get; set; } = true;

    /// <summary>
    /// 是否显示影片详情页面的个性推荐，默认启用。
    /// </summary>
    public bool IsShowVideoDetailsPageRecommend { get; set; } = true;

    /// <summary>
    /// 是否将影片海报设置到详情页的背景，默认启用。
    /// </summary>
    public bool IsUseVideoPosterToBackgournd { get; set; } = true;

    /// <summary>
    /// 是否显示详情页的主要演职人员，默认启用。
    /// </summary>
    public bool IsShowMovieDetailsPageMainPerson { set; get; } = true;

    /// <summary>
    /// 是否在详情页显示电影缩略图，默认启用。性能影响较大.如果卡顿极有可能是由此引起的.
    /// </summary>
    public bool IsShowMovieThumbs { set; get; } = true;

    /// <summary>
    /// 个性推荐，分页数目
    /// </summary>
    public int VideoRecommendOnecetLoadNumber { set; get; } = 10;

    public int SeriesAboutVideoLoadNumber { set; get; } = 10;

    public int PersonAboutVideoLoadNumber { set; get; } = 10;

    public int PersonAboutAlbumLoadNumber { set; get; } = 10;

    public int MusicOnceLoadNumber { set; get; } = 1000;

    public int MusicAlbumOnceLoadNumber { set; get; } = 100;

    public int BookOnceLoadNumber { set; get; } = 100;

    public int PhotoOnceLoadNumber { set; get; } = 100;

    public int PhotoAlbumOnceLoadNumber { set; get; } = 100;

    /// <summary>
    /// 在扫描时，是否自动刮削人物，此功能可能触发多次API调用。
    /// </summary>
    public bool IsAutoGuaXiaoPerson { set; get; } = true;

    /// <summary>
    /// Has no initializer, so it starts at the enum value 0; the same holds for the other enum
    /// settings without one, such as VideoMainPageLoadMode, VideoViewMode, CompressPosterFormat,
    /// PlayerDefault and MainwindowCloseMode.
    /// </summary>
    public AutoGuaXiaoPersonMode AutoGuaXiaoPersonMode { set; get; }

    public bool IsShowPersonAboutVideo { set; get; } = true;

    public bool IsShowPersonAboutAlbum { set; get; } = true;



    /// <summary>
    /// 默认的视频库主页加载模式。
    /// 滚动加载：每向下滚动一定的距离，加载一定数目的视频，不使用分页组件。
    /// 页面分割加载：使用分页组件，滚动主页面，每次加载由视频首页分页数目设置定义数目的视频。
    /// </summary>
    public VideoMainPageLoadMode VideoMainPageLoadMode { set; get; }

    /// <summary>
    /// 在页面分割加载模式下，当视频子分类变化时候，是否跳转到第一页。默认开启
    /// </summary>
    public bool IsVideoMainPageLoadModePageSplitAutoJump { set; get; }  = true;

    /// <summary>
    /// 默认的视频库主页显示模式。
    /// </summary>
    public ViewMode VideoViewMode { set; get; }

    public bool IsGetEpisodeMovieInfo { set; get; }

    public bool IsAutoReGetTvShow { set; get; }

    /// <summary>
    /// 视频库默认海报拉伸方式
    /// </summary>
    public Stretch VideoPosterStretch { set; get; } = Stretch.Fill;

    /// <summary>
    /// 图片使用Zip压缩
    /// </summary>
    public bool IsZipCover { set; get; } = true;

    /// <summary>
    /// 剧照使用Zip压缩
    /// </summary>
    public bool IsZipBackground { set; get; } = true;

    /// <summary>
    /// Defaults to 80; this class applies no range check to the value.
    /// </summary>
    public int CompressPosterQuality { set; get; } = 80;

    public CompressPosterFormat CompressPosterFormat { set; get; }

    public bool IsCacheVideoImageByFolder { set; get; } = true;

    public bool IsDeleteVideoWithFile { set; get; }

    public bool IsDeleteBookWithFile { set; get; }

    public bool IsPrivateOnlyPlay { get; set; }

    /// <summary>
    /// 在扫描视频目录发现没有NFO文件的视频时被询问将会被删除时是否提示，默认提示.
    /// </summary>
    public bool IsAskDeleteFolderWithDb { set; get; } = true;

    public bool IsCheckNewVersion { get; set; } = true;

    public bool IsAutoScanOnlyHasNFO { set; get; }  = true;

    /// <summary>
    /// 在替换音乐列表时，是否弹窗提醒，默认启用
    /// </summary>
    public bool IsReplaceMusicListTips { set; get; } = true;

    /// <summary>
    /// 在修改音乐收藏状态时，是否启用动画显示，默认启用。
    /// </summary>
    public bool IsEnableMusicAnimation { set; get; } = true;

    public bool IsUseProxy { set; get; }

    public string ProxyAddress { set; get; }

    /// <summary>
    /// Starts at 0 and ProxyAddress at null; neither is checked against IsUseProxy here, so turning
    /// the proxy on leaves both as they were.
    /// </summary>
    public int ProxyPort { set; get; }

    public bool IsInitMuiscLibAutoPlay { set; get; }

    public bool IsAutoDownLoadMusicLrc { set; get; }

    public bool IsAutoDownLoadMusicPic { set; get; }

    public bool IsAutoEmbedMusicLrc { set; get; }

    public bool IsAutoEmbedMusicPic { set; get; }

    public bool IsFilterLrc { set; get; } = true;

    public string MuiscMp3TagEncode { set; get; } = "UTF-8";

    public string PlayerFile { set; get; }

    public string ReaderFile { set; get; }

    public string PhotoViewerFile { set; get; }

    /// <summary>
    /// Unlike ReaderDefault and PhotoViewerDefault, which are set to Inside explicitly, this one
    /// has no initializer and so takes the enum value 0.
    /// </summary>
    public ConfigUserPlayer PlayerDefault { set; get; }

    public ConfigUserPlayer ReaderDefault { set; get; } = ConfigUserPlayer.Inside;

    public ConfigUserPlayer PhotoViewerDefault { set; get; } = ConfigUserPlayer.Inside;


    public TvShowEpisodeViewMode TvShowEpisodeViewMode { set; get; } = TvShowEpisodeViewMode.Cover;

    public TvShowSeasonViewMode TvShowSeasonViewMode { set; get; } = TvShowSeasonViewMode.Cover;


    /// <summary>
    /// Starts as an empty collection, so a new config hands out a usable list instead of null.
    /// </summary>
    private ObservableCollection<CustomFileOpenTypeItem> _BookCustomOpenTypeList = new ();

    public ObservableCollection<CustomFileOpenTypeItem> BookCustomOpenTypeList
    {
        // Stores whatever it is given, null included, and raises the change for this property on
        // every assignment, even when the same collection is assigned again.
        set
        {
            _BookCustomOpenTypeList = value;
            OnPropertyChanged(nameof(BookCustomOpenTypeList));
        }
        get => _BookCustomOpenTypeList;
    }

    public VideoViewItemWidth VideoViewItemWidth { get; set; }

    public CloseWindownMode MainwindowCloseMode { get; set; }



    /// <summary>
    /// The per-media-type providers are independent settings: movie, TV show, series and person
    /// default to TMDb, and the other media types each have their own default.
    /// </summary>
    public ScraperServerProvider ScraperServerProviderByMovieDefault { set; get; } = ScraperServerProvider.TMDb;

    public ScraperServerProvider ScraperServerProviderByTvShowDefault { set; get; } = ScraperServerProvider.TMDb;

    public ScraperServerProvider ScraperServerProviderBySeriesDefault { set; get; } = ScraperServerProvider.TMDb;

    public ScraperServerProvider ScraperServerProviderByPersonDefault { set; get; } = ScraperServerProvider.TMDb;

    public ScraperServerProvider ScraperServerProviderByMusicDefault { set; get; } = ScraperServerProvider.NetEasy;

    public ScraperServerProvider ScraperServerProviderByBookDefault { set; get; } = ScraperServerProvider.DouBan;

    public ScraperServerProvider ScraperServerProviderByComicDefault { set; get; } = ScraperServerProvider.Tencent;

    public ScraperLibMusicProvider AutoScraperLibMusicDefulatProvider { set; get; } = ScraperLibMusicProvider.NetEasy;

    /// <summary>
    /// 更改音乐歌词来源时，是否弹窗提醒.
    /// </summary>
    public MusicLyricDownloadMode MusicLyricDownloadMode { set; get; }

    /// <summary>
    /// 视频合集扫描时，首选的海报ImageSource，从1开始，1代表第一个FileGroup的第一个视频文件,2代表第一个FileGroup的第二个视频文件,依次累计
    /// </summary>
    public int VideoCollecionFileImageGetWay { set; get; } =  1;


    public string APIKEYtmdb { set; get; } = "YOUR_TMDB_API_KEY";

    public string APIKEYfanarttv { set; get; } = "YOUR_FANARTTV_API_KEY";

    public string APIKEYbaidutranslateid { set; get; } = "";

    public string APIKEYbaidutranslatekey { set; get; } = "";

    public string APIKEYtianapi { set; get; }

    public string APIAssrtToken { set; get; }

    public string CustomLogoPath { set; get; }



    /// <summary>
    /// MemberwiseClone copies each field: numbers, enums and strings become independent, but
    /// BookCustomOpenTypeList is the same collection in both objects, so editing the clone's list
    /// also edits the original's. Handlers already attached to the original's PropertyChanged event
    /// carry over, because the event's delegate field is copied too.
    /// </summary>
    public object Clone()
    {
        return MemberwiseClone();
    }



}

/// <summary>
/// A single custom "open with" entry: every setter raises its change notification, even when the
/// new value equals the old one.
/// </summary>
public class CustomFileOpenTypeItem : ObservableObject
{
    /// <summary>
    /// Starts with a fixed default caption, so a new entry has a title before the user supplies
    /// one.
    /// </summary>
    private string _Title = "打开方式";

    private string _AppPath;

    private ObservableCollection<string> _Extends = new ();

    public string Title
    {
        set
        {
            _Title = value;
            OnPropertyChanged(nameof(Title));
        }
        get => _Title;
    }

    public ObservableCollection<string> Extends
    {
        set
        {
            // A null assignment keeps the current collection instead of clearing it, but a change
            // is still raised, so the getter never returns null.
            _Extends = value ?? _Extends;
            OnPropertyChanged(nameof(Extends));
        }
        get => _Extends;
    }

    public string AppPath
    {
        set
        {
            _AppPath = value;
            OnPropertyChanged(nameof(AppPath));
        }
        get => _AppPath;
    }
}
