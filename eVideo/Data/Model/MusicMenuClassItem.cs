using eVideo.Data.Enum.Base;

namespace eVideo.Data.Model;

/// <summary>
/// 音乐库左侧菜单的一项（如按文件夹）
/// </summary>
public class MusicMenuClassItem
{
    /// <summary>名称</summary>
    public string Title { get; set; }

    /// <summary>图标字符</summary>
    public string IconFont { get; set; }

    /// <summary>对应的文件夹</summary>
    public string Folder { get; set; }

    /// <summary>音乐数量</summary>
    public int Count { get; set; }

    /// <summary>菜单类型</summary>
    public MusicMenuType MusicMenuType { get; set; }
}
