// 以下命名空间只被 using 引用而没有成员被调用；各放一个说明类型，使 using 能编译。

namespace ScraperLib.RestClient
{
    /// <summary>命名空间说明：HTTP 访问见 <see cref="ScraperLib.RestHttpClient.MyHttpClient"/></summary>
    internal static class RestClientNamespace { internal const string Summary = "HTTP 访问见 ScraperLib.RestHttpClient.MyHttpClient"; }
}

namespace ScraperLib.Model.General
{
    /// <summary>命名空间说明：刮削结果的模型在 ScraperLib.Model.General.Object</summary>
    internal static class GeneralNamespace { internal const string Summary = "刮削结果的模型在 ScraperLib.Model.General.Object"; }
}

namespace ScraperLib.Model.General.Collection
{
    /// <summary>命名空间说明：系列（合集）见 <see cref="ScraperLib.Model.General.Object.Series"/></summary>
    internal static class CollectionNamespace { internal const string Summary = "系列（合集）见 ScraperLib.Model.General.Object.Series"; }
}

namespace ScraperLib.Model.General.MovieInfo
{
    /// <summary>命名空间说明：影视信息见 <see cref="ScraperLib.Model.General.Object.Movie"/></summary>
    internal static class MovieInfoNamespace { internal const string Summary = "影视信息见 ScraperLib.Model.General.Object.Movie"; }
}

namespace ScraperLib.Model.General.Results
{
    /// <summary>命名空间说明：搜索结果为 Model.General.Object 中模型的列表</summary>
    internal static class ResultsNamespace { internal const string Summary = "搜索结果为 ScraperLib.Model.General.Object 中模型的列表"; }
}

namespace ScraperLib.Scraper
{
    /// <summary>命名空间说明：刮削入口是 <see cref="ScraperLib.ScraperClient"/></summary>
    public static class ScraperNamespace { public const string Summary = "刮削入口是 ScraperLib.ScraperClient"; }
}

namespace ScraperLib.Services.MetaData
{
    /// <summary>命名空间说明：元数据经 <see cref="ScraperLib.ScraperClient"/> 取得</summary>
    public static class MetaDataNamespace { public const string Summary = "元数据经 ScraperLib.ScraperClient 取得"; }
}
