using CommunityToolkit.Mvvm.Input;

namespace eVideo.Data.Model;

/// <summary>
/// 首页的媒体库入口
/// </summary>
public class MediaLib
{
    /// <summary>名称</summary>
    public string Title { get; set; }

    /// <summary>图标字符</summary>
    public string Icon { get; set; }

    /// <summary>打开媒体库页面</summary>
    public RelayCommand NavigateCommand { get; set; }
}
