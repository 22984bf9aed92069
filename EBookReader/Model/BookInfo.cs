namespace EBookReader.Model;

/// <summary>
/// 从图书文件读取到的信息
/// </summary>
public class BookInfo
{
    /// <summary>
    /// 文件扩展名（大写，不带点），如 EPUB、CBZ
    /// </summary>
    public string FileExtension { get; set; } = "";

    /// <summary>
    /// 标题
    /// </summary>
    public string Title { get; set; } = "";

    /// <summary>
    /// 文件大小（字节）
    /// </summary>
    public long FileLength { get; set; }

    /// <summary>
    /// 文件最后访问时间
    /// </summary>
    public DateTime LastAccessTime { get; set; }

    /// <summary>
    /// 出版社
    /// </summary>
    public string Press { get; set; } = "";

    /// <summary>
    /// 作者，多个以“/”分隔
    /// </summary>
    public string Author { get; set; } = "";

    /// <summary>
    /// ISBN
    /// </summary>
    public string ISBN { get; set; } = "";

    /// <summary>
    /// 译者，多个以“/”分隔
    /// </summary>
    public string Translator { get; set; } = "";

    /// <summary>
    /// 类型（主题），多个以“;”分隔
    /// </summary>
    public string Genre { get; set; } = "";

    /// <summary>
    /// 封面图片：保存到本地的文件路径，无封面时为空
    /// </summary>
    public string PosterUrl { get; set; } = "";

    /// <summary>
    /// 简介
    /// </summary>
    public string Intro { get; set; } = "";

    /// <summary>
    /// 出版年份，未知时为 0
    /// </summary>
    public int Year { get; set; }
}
