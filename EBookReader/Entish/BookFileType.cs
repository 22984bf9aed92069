namespace EBookReader.Entish;

/// <summary>
/// 图书文件的种类，决定用哪种方式读取信息
/// </summary>
public enum BookFileType
{
    /// <summary>
    /// 其他格式：只读取文件系统信息
    /// </summary>
    Other,

    /// <summary>
    /// EPUB 电子书
    /// </summary>
    Epub,

    /// <summary>
    /// 漫画压缩包（ZIP、RAR、7Z、TAR、CBZ、CBR、CB7、CBT）
    /// </summary>
    Comic,
}
