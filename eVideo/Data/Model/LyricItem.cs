using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Input;

namespace eVideo.Data.Model;

/// <summary>
/// 歌词的一行
/// </summary>
public class LyricItem : ObservableObject
{
    /// <summary>行号</summary>
    public int Index { get; set; }

    /// <summary>时间（mm:ss.xx），没有时间的行为空</summary>
    public string LrcTime { get; set; }

    /// <summary>歌词文本</summary>
    public string LrcString { get; set => SetProperty(ref field, value); }

    /// <summary>鼠标指针（有时间的行可点击跳转，为手形）</summary>
    public Cursor Cursor { get; set; }
}
