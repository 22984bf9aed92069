using CommunityToolkit.Mvvm.ComponentModel;

namespace eVideo.Data.Model;

/// <summary>
/// 歌单（保存在歌单 json 中；音乐的 SongListColleciton 记录所在歌单的 Guid）
/// </summary>
public class SongList : ObservableObject
{
    /// <summary>唯一标识</summary>
    public string Guid { get; set; }

    /// <summary>歌单名</summary>
    public string Title { get; set => SetProperty(ref field, value); }

    /// <summary>封面路径</summary>
    public string Poster { get; set => SetProperty(ref field, value); }

    /// <summary>创建日期</summary>
    public string CreationDate { get; set => SetProperty(ref field, value); }

    /// <summary>
    /// 复制
    /// </summary>
    public SongList Clone()
    {
        // Shallow copy with the same Guid. PropertyChanged handlers are copied too, so changes
        // made on the copy notify the original's subscribers.
        return (SongList)MemberwiseClone();
    }
}
