using System.ComponentModel;

namespace ScraperLib.Model.Enums
{
    /// <summary>
    /// 刮削服务提供者，描述即界面显示的名称
    /// </summary>
    public enum ScraperServerProvider
    {
        [Description("TMDB")] TMDb = 0,
        [Description("豆瓣")] DouBan = 1,
        [Description("天行数据")] TianApi = 2,
        [Description("360影视")] So360 = 3,
        [Description("MiNi4k")] MiNi4k = 4,
        [Description("百度百科")] BaiDuBaiKe = 5,
        [Description("Bangumi")] Bangumi = 6,
        [Description("哔哩哔哩")] Bilibili = 7,
        [Description("AniList")] AniList = 8,
        [Description("射手网")] Shooter = 9,
        [Description("猫眼")] MaoYan = 10,
        [Description("火车票720")] Huo720 = 11,
        [Description("GFriends")] GFriends = 12,
        [Description("时光网")] MTime = 13,
        [Description("WMDB")] WMDb = 14,
        [Description("酷狗")] KuGou = 15,
        [Description("酷我")] KuWo = 16,
        [Description("网易云")] NetEasy = 17,
        [Description("QQ")] Tencent = 18,
        [Description("射手网(伪)")] Assrt = 19,
        [Description("A4k字幕")] A4k = 20,
    }

    /// <summary>
    /// 刮削的媒体类型
    /// </summary>
    public enum ScraperMediaType
    {
        [Description("电影")] Movie = 0,
        [Description("电视剧")] TvShow = 1,
        /// <summary>同 <see cref="TvShow"/></summary>
        [Description("电视剧")] TVShow = TvShow,
        [Description("人物")] Person = 2,
        [Description("系列")] Series = 3,
        [Description("专辑")] Album = 4,
        [Description("图书")] Book = 5,
        [Description("漫画")] Comic = 6,
        [Description("字幕")] SubTitle = 7,
        [Description("音乐")] Music = 8,
    }

    /// <summary>
    /// 音乐刮削提供者，数值与 <see cref="ScraperServerProvider"/> 相同，可直接转换
    /// </summary>
    public enum ScraperLibMusicProvider
    {
        [Description("网易云")] NetEasy = ScraperServerProvider.NetEasy,
        [Description("QQ")] Tencent = ScraperServerProvider.Tencent,
        [Description("酷狗")] KuGou = ScraperServerProvider.KuGou,
        [Description("酷我")] KuWo = ScraperServerProvider.KuWo,
    }
}
