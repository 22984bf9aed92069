namespace eVideo.NfoLib.Models.Abstract;

/// <summary>
/// NFO 条目的公共信息（电影、电视剧、季、集）
/// </summary>
public abstract class BaseNfoItem : Operation
{
    /// <summary>
    /// XML 根节点名称
    /// </summary>
    public abstract string XmlRootName { get; }

    /// <summary>
    /// NFO 文件路径
    /// </summary>
    public string? NfoPath { get; set; }

    /// <summary>
    /// 媒体文件路径
    /// </summary>
    public string? MediaPath { get; set; }

    public string Title { get; set; } = "";

    public string OriginalTitle { get; set; } = "";

    public string SortTitle { get; set; } = "";

    /// <summary>
    /// Filled from the NFO element named id.
    /// </summary>
    public string ImdbId { get; set; } = "";

    public string TmdbId { get; set; } = "";

    public string TvdbId { get; set; } = "";

    public string DouBanId { get; set; } = "";

    /// <summary>
    /// 简介
    /// </summary>
    public string OutLine { get; set; } = "";

    /// <summary>
    /// 标语
    /// </summary>
    public string TagLine { get; set; } = "";

    /// <summary>
    /// 剧情
    /// </summary>
    public string Plot { get; set; } = "";

    /// <summary>
    /// 分级
    /// </summary>
    public string Mpaa { get; set; } = "";

    public string Certification { get; set; } = "";

    /// <summary>
    /// 首映日期
    /// </summary>
    public string Premiered { get; set; } = "";

    /// <summary>
    /// 0 means no rating. The parser overwrites it only with a positive value, so a later rating
    /// element replaces an earlier one only when positive.
    /// </summary>
    public double Rating { get; set; }

    /// <summary>
    /// 时长（分钟）
    /// </summary>
    public int RunTime { get; set; }

    public int Year { get; set; }

    /// <summary>
    /// 系列名称
    /// </summary>
    public string SeriesName { get; set; } = "";

    /// <summary>
    /// 系列简介
    /// </summary>
    public string SeriesOverview { get; set; } = "";

    /// <summary>
    /// The list fields gain one entry per repeated element and the parser never clears them, so
    /// parsing twice into the same item duplicates entries.
    /// </summary>
    public List<string> Genres { get; set; } = [];

    public List<string> Tags { get; set; } = [];

    public List<string> Countrys { get; set; } = [];

    public List<string> Languages { get; set; } = [];

    public List<string> Directors { get; set; } = [];

    public List<string> Producers { get; set; } = [];

    public List<string> Studios { get; set; } = [];

    public List<string> Actors { get; set; } = [];
}
