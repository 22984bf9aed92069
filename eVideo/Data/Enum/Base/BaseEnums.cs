using System;

namespace eVideo.Data.Enum.Base
{
    /// <summary>
    /// 添加、编辑窗口的模式及其结果
    /// </summary>
    public enum EditMode
    {
        /// <summary>添加</summary>
        Add = 0,
        /// <summary>新建：与 <see cref="Add"/> 相同（明星、图书、相册的编辑模型用这个名字判断添加）</summary>
        Create = Add,
        /// <summary>编辑</summary>
        Edit = 1,
        /// <summary>已保存</summary>
        Save = 2,
        /// <summary>已删除</summary>
        Delete = 3,
        /// <summary>已取消</summary>
        Cancel = 4,
    }

    /// <summary>
    /// 标签编辑的类型（同时是编辑历史文件名）
    /// </summary>
    public enum EditTagType
    {
        /// <summary>名称/别名</summary>
        Name,
        /// <summary>类型</summary>
        Type,
        /// <summary>地区</summary>
        Region,
        /// <summary>语言</summary>
        Language,
        /// <summary>年代</summary>
        Year,
        /// <summary>导演</summary>
        Director,
        /// <summary>编剧</summary>
        Writer,
        /// <summary>演员</summary>
        Stars,
        /// <summary>职业</summary>
        Profession,
        /// <summary>图书类型（书架）</summary>
        BookGenre,
        /// <summary>频道自定义类型</summary>
        ChannelCostomType,
        /// <summary>频道忽略类型</summary>
        ChannelIgnoreType,
        /// <summary>音乐流派</summary>
        MuiscGenres,
        /// <summary>音乐艺术家</summary>
        MusicArtists,
        /// <summary>专辑艺术家</summary>
        MusicAlbumArtists,
        /// <summary>作曲</summary>
        MusicComposers,
    }

    /// <summary>
    /// 媒体类型（目录管理、目录索引按它分开存放）
    /// </summary>
    public enum MediaType
    {
        /// <summary>电影</summary>
        Movie,
        /// <summary>剧集</summary>
        TvShow,
        /// <summary>音乐</summary>
        Music,
        /// <summary>歌词</summary>
        Lyric,
        /// <summary>图书</summary>
        Book,
        /// <summary>游戏</summary>
        Game,
        /// <summary>图片</summary>
        Photo,
    }

    /// <summary>
    /// 影视库中视频的类型（存入数据库）
    /// </summary>
    public enum VideoDBType
    {
        /// <summary>电影（单个视频文件）</summary>
        Movie = 0,
        /// <summary>单个视频：与 <see cref="Movie"/> 相同</summary>
        SingleVideo = Movie,
        /// <summary>剧集（视频目录）</summary>
        TVShow = 1,
    }

    /// <summary>
    /// 视频图片的种类（可组合）
    /// </summary>
    [Flags]
    public enum VideoGetImagePathMode
    {
        /// <summary>海报</summary>
        Poster = 1,
        /// <summary>背景（剧照）</summary>
        Background = 2,
        /// <summary>Logo</summary>
        Logo = 4,
    }

    /// <summary>
    /// 按 Kodi/TMM 命名规则查找本地图片时的规则
    /// </summary>
    public enum TMMImageRuleType
    {
        /// <summary>电影海报</summary>
        MoviePoster,
        /// <summary>电影海报（同 <see cref="MoviePoster"/>）</summary>
        MovieInMoviePoster = MoviePoster,
        /// <summary>单个视频的海报（同 <see cref="MoviePoster"/>）</summary>
        PosterInSingle = MoviePoster,
        /// <summary>电影缩略图</summary>
        MovieThumbnail,
        /// <summary>剧集海报</summary>
        TVShowPoster,
        /// <summary>剧集海报（同 <see cref="TVShowPoster"/>）</summary>
        ShowPoster = TVShowPoster,
        /// <summary>多集视频的海报（同 <see cref="TVShowPoster"/>）</summary>
        PosterInMulti = TVShowPoster,
        /// <summary>剧集缩略图</summary>
        TVShowThumbnail,
        /// <summary>单集缩略图</summary>
        TVShowEpisodeThumbnail,
        /// <summary>季海报</summary>
        SeasonPoster,
        /// <summary>Logo</summary>
        Logo,
        /// <summary>背景图</summary>
        Fanart,
        /// <summary>电影背景图（同 <see cref="Fanart"/>）</summary>
        MovieFanart = Fanart,
        /// <summary>剧集背景图（同 <see cref="Fanart"/>）</summary>
        ShowFanart = Fanart,
        /// <summary>单个视频的背景图（同 <see cref="Fanart"/>）</summary>
        FanArtInSingle = Fanart,
        /// <summary>多集视频的背景图（同 <see cref="Fanart"/>）</summary>
        FanArtInMulti = Fanart,
        /// <summary>横幅</summary>
        Banner,
    }

    /// <summary>
    /// 视频清理的方式
    /// </summary>
    public enum WindowCleanMode
    {
        /// <summary>重复的数据</summary>
        Repeat,
        /// <summary>文件已不存在的数据</summary>
        Invalid,
    }

    /// <summary>
    /// 扫描的方式
    /// </summary>
    public enum ScanMode
    {
        /// <summary>按文件</summary>
        File,
        /// <summary>按文件夹</summary>
        Folder,
    }

    /// <summary>
    /// 页面（导航用）
    /// </summary>
    public enum PageCode
    {
        /// <summary>首页</summary>
        Home,
        /// <summary>影视库</summary>
        VideoLib,
        /// <summary>网络视频库</summary>
        WebVideoLib,
        /// <summary>系列库</summary>
        SeriesLib,
        /// <summary>系列详情</summary>
        SeriesDetails,
        /// <summary>明星库</summary>
        PersonLib,
        /// <summary>明星详情</summary>
        PersonDetails,
        /// <summary>音乐库</summary>
        MusicLib,
        /// <summary>专辑库</summary>
        MusicAlbumLib,
        /// <summary>图书库</summary>
        BookLib,
        /// <summary>图片库</summary>
        PhotoLib,
        /// <summary>相册库</summary>
        PhotoAlbumLib,
    }

    /// <summary>
    /// 提示消息的图标类型
    /// </summary>
    public enum MessageboxImageType
    {
        /// <summary>信息</summary>
        Info,
        /// <summary>成功</summary>
        Success,
        /// <summary>警告</summary>
        Waring,
        /// <summary>错误</summary>
        Error,
        /// <summary>严重错误</summary>
        Fatal,
    }

    /// <summary>
    /// 打开文件所用的程序
    /// </summary>
    public enum ConfigUserPlayer
    {
        /// <summary>系统默认程序</summary>
        Default,
        /// <summary>内置程序</summary>
        Inside,
        /// <summary>自定义程序</summary>
        Diy,
    }

    /// <summary>
    /// 扫描时自动刮削人物所用的来源（数值与刮削服务提供者相同）
    /// </summary>
    public enum AutoGuaXiaoPersonMode
    {
        /// <summary>TMDB</summary>
        TMDB = 0,
        /// <summary>豆瓣</summary>
        DouBan = 1,
        /// <summary>天行数据</summary>
        Tian = 2,
        /// <summary>360影视</summary>
        So360 = 3,
        /// <summary>MiNi4k</summary>
        MiNi4k = 4,
        /// <summary>百度百科</summary>
        BaiDuBaiKe = 5,
    }

    /// <summary>
    /// 关闭主窗口时的动作
    /// </summary>
    public enum CloseWindownMode
    {
        /// <summary>每次询问</summary>
        Tips = 0,
        /// <summary>最小化到托盘</summary>
        MinWithHideNotifyIcon = 1,
        /// <summary>最小化（同 <see cref="MinWithHideNotifyIcon"/>，关闭提示窗口记住的选择）</summary>
        Min = MinWithHideNotifyIcon,
        /// <summary>退出程序</summary>
        Close = 2,
        /// <summary>退出（同 <see cref="Close"/>，关闭提示窗口记住的选择）</summary>
        Exit = Close,
    }

    /// <summary>
    /// 海报压缩格式
    /// </summary>
    public enum CompressPosterFormat
    {
        /// <summary>JPEG</summary>
        Jpeg,
        /// <summary>WebP</summary>
        Webp,
    }

    /// <summary>
    /// 更换歌词来源时的处理方式
    /// </summary>
    public enum MusicLyricDownloadMode
    {
        /// <summary>弹窗提醒</summary>
        Tips,
        /// <summary>直接替换</summary>
        Replace,
    }

    /// <summary>
    /// 音乐库左侧菜单的类型
    /// </summary>
    public enum MusicMenuType
    {
        /// <summary>全部音乐</summary>
        All,
        /// <summary>按文件夹</summary>
        Folder,
    }

    /// <summary>
    /// 音乐播放顺序
    /// </summary>
    public enum MusicPlayerMode
    {
        /// <summary>顺序播放</summary>
        ListOrder,
        /// <summary>列表循环</summary>
        ListLoop,
        /// <summary>单曲循环</summary>
        SingleLoop,
        /// <summary>随机播放</summary>
        Random,
    }

    /// <summary>
    /// 单个或批量
    /// </summary>
    public enum SingleOrMulti
    {
        /// <summary>单个</summary>
        Single,
        /// <summary>批量</summary>
        Multi,
    }

    /// <summary>
    /// 剧集详情页中单集的显示方式
    /// </summary>
    public enum TvShowEpisodeViewMode
    {
        /// <summary>封面</summary>
        Cover,
        /// <summary>详细</summary>
        Detail,
        /// <summary>简洁</summary>
        Easy,
        /// <summary>列表</summary>
        List,
    }

    /// <summary>
    /// 剧集详情页中季的显示方式
    /// </summary>
    public enum TvShowSeasonViewMode
    {
        /// <summary>封面</summary>
        Cover,
        /// <summary>简洁</summary>
        Easy,
    }

    /// <summary>
    /// 频道加载的视频类型
    /// </summary>
    public enum VideoChannelLoadType
    {
        /// <summary>全部</summary>
        All,
        /// <summary>只有电影</summary>
        OnlyMovie,
        /// <summary>只有剧集</summary>
        OnlyTV,
    }

    /// <summary>
    /// 视频库主页的加载方式
    /// </summary>
    public enum VideoMainPageLoadMode
    {
        /// <summary>页面分割加载：使用分页组件</summary>
        Pagination = 0,
        /// <summary>页面分割加载（同 <see cref="Pagination"/>）</summary>
        All = Pagination,
        /// <summary>滚动加载：滚动到底部时继续加载，不使用分页组件</summary>
        LazyLoad = 1,
    }

    /// <summary>
    /// 视频库项目的宽度
    /// </summary>
    public enum VideoViewItemWidth
    {
        /// <summary>竖版海报</summary>
        Small,
        /// <summary>横版宽图</summary>
        SoWidth,
    }

    /// <summary>
    /// 视频库的显示方式
    /// </summary>
    public enum ViewMode
    {
        /// <summary>网格</summary>
        Grid,
        /// <summary>列表</summary>
        List,
    }
}
