/*
 * Stores one sort setting for each library page (video, series, person, music, album, book, photo,
 * photo album and web video) and turns it into an ORDER BY fragment. InitOption must run after the
 * JSON is read. It creates any missing OrderConfig and attaches the page's allowed columns, which
 * are never loaded from the file because Options is JsonIgnore. It also resets a stored OrderField
 * that isn't among those columns.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using SqlSugar;
using System.Collections.Generic;
using System.Linq;

namespace eVideo.Data.Model;

/// <summary>
/// 各媒体库页面的排序设置（保存为 json）
/// </summary>
public class OrderByConfig
{
    public static readonly string OrderByConfigSavePath = AppPathInfo.AppConfigFolder + "OrderByConfig.json";

    public OrderConfig OrderConfigVideo { get; set; }
    public OrderConfig OrderConfigSeries { get; set; }
    public OrderConfig OrderConfigPerson { get; set; }
    public OrderConfig OrderConfigMusic { get; set; }
    public OrderConfig OrderConfigAlbum { get; set; }
    public OrderConfig OrderConfigBook { get; set; }
    public OrderConfig OrderConfigPhoto { get; set; }
    public OrderConfig OrderConfigPhotoAlbum { get; set; }
    public OrderConfig OrderConfigWebVideo { get; set; }

    /// <summary>
    /// 初始化各排序设置的可选字段（读取配置之后调用）：缺少的设置新建，无效的排序字段改为默认
    /// </summary>
    public void InitOption()
    {
        // In every call the first pair is ID, which becomes the fallback column; the second item
        // of each pair is the label shown for that column.
        OrderConfigVideo = OrderConfig.Init(OrderConfigVideo, ("ID", "添加时间"), ("Name", "名称"), ("Year", "年份"), ("Rating", "评分"), ("LastPlayDate", "播放时间"));
        OrderConfigSeries = OrderConfig.Init(OrderConfigSeries, ("ID", "添加时间"), ("Name", "名称"));
        OrderConfigPerson = OrderConfig.Init(OrderConfigPerson, ("ID", "添加时间"), ("Name", "姓名"));
        OrderConfigMusic = OrderConfig.Init(OrderConfigMusic, ("ID", "添加时间"), ("Title", "标题"), ("Album", "专辑"), ("FileName", "文件名"), ("LastWriteTime", "修改时间"));
        OrderConfigAlbum = OrderConfig.Init(OrderConfigAlbum, ("ID", "添加时间"), ("Title", "专辑名"));
        OrderConfigBook = OrderConfig.Init(OrderConfigBook, ("ID", "添加时间"), ("Title", "书名"), ("Author", "作者"), ("Year", "年份"), ("Rating", "评分"), ("LastReadTime", "阅读时间"));
        OrderConfigPhoto = OrderConfig.Init(OrderConfigPhoto, ("ID", "添加时间"), ("Title", "文件名"), ("CreationTime", "创建时间"), ("LastWriteTime", "修改时间"), ("Length", "大小"));
        OrderConfigPhotoAlbum = OrderConfig.Init(OrderConfigPhotoAlbum, ("ID", "添加时间"), ("Title", "相册名"));
        OrderConfigWebVideo = OrderConfig.Init(OrderConfigWebVideo, ("ID", "添加时间"), ("Title", "标题"));
    }
}

/// <summary>
/// 一个页面的排序：排序字段与方向
/// </summary>
public class OrderConfig : ObservableObject
{
    /// <summary>排序字段（列名）</summary>
    public string OrderField { get; set => SetProperty(ref field, value); } = "ID";

    /// <summary>排序方向</summary>
    public OrderByType OrderByType { get; set => SetProperty(ref field, value); } = OrderByType.Desc;

    /// <summary>可选的排序字段：列名 → 显示名称</summary>
    [JsonIgnore]
    public Dictionary<string, string> Options { get; private set; } = new();

    /// <summary>
    /// ORDER BY 的内容，如 "ID desc"
    /// </summary>
    public string GetOrderByString()
    {
        // Example: OrderField "Name" with OrderByType.Asc gives "Name asc". The field text goes
        // into the SQL unchanged, so it must name a column of the queried table.
        return $"{OrderField} {(OrderByType == OrderByType.Desc ? "desc" : "asc")}";
    }

    internal static OrderConfig Init(OrderConfig config, params (string Field, string Title)[] options)
    {
        config ??= new OrderConfig();
        // Rebuilt on each call. ToDictionary throws on a repeated field name, and options[0] below
        // needs at least one pair.
        config.Options = options.ToDictionary(i => i.Field, i => i.Title);
        // Example: a saved video setting of "Length" is not among the video options, so it becomes
        // "ID"; OrderByType keeps its saved value.
        if (string.IsNullOrWhiteSpace(config.OrderField) || !config.Options.ContainsKey(config.OrderField))
            config.OrderField = options[0].Field;
        return config;
    }
}
