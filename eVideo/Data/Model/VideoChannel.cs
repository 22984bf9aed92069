/*
 * Describes one channel of the video library. It sets which videos the channel loads (load type,
 * keywords to include and ignore, private-only and favourite-only flags), which rows its filter
 * bar shows and their values, and what the user may do with it (delete, hide, change load type).
 * Every property except IsChecked is written to the channel JSON. Each setter goes through
 * SetProperty, so bound views update when a value actually changes. Changes made without a setter
 * need SetPropertyChanged, and Clone gives a copy to edit.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using eVideo.Data.Enum.Base;
using Newtonsoft.Json;

namespace eVideo.Data.Model;

/// <summary>
/// 影视库的频道（默认频道与自定义频道，保存为 json 文件）
/// </summary>
public class VideoChannel : ObservableObject
{
    /// <summary>频道名称</summary>
    public string Name { get; set => SetProperty(ref field, value); }

    /// <summary>说明</summary>
    public string Intro { get; set => SetProperty(ref field, value); }

    /// <summary>图标字符</summary>
    public string IconFont { get; set => SetProperty(ref field, value); }

    /// <summary>加载的视频类型</summary>
    public VideoChannelLoadType ChannelLoadType { get; set => SetProperty(ref field, value); }

    /// <summary>频道加载类型包含的关键字（自定义频道）</summary>
    public string ChannelMainKeyt { get; set => SetProperty(ref field, value); }

    /// <summary>频道忽略的类型关键字</summary>
    public string ChannelIgnoreKeyt { get; set => SetProperty(ref field, value); }

    /// <summary>筛选栏的类型（/ 分隔）</summary>
    public string Type { get; set => SetProperty(ref field, value); }

    /// <summary>筛选栏的地区</summary>
    public string Region { get; set => SetProperty(ref field, value); }

    /// <summary>筛选栏的语言</summary>
    public string Language { get; set => SetProperty(ref field, value); }

    /// <summary>筛选栏的编剧</summary>
    public string Writer { get; set => SetProperty(ref field, value); }

    /// <summary>筛选栏的年代</summary>
    public string Year { get; set => SetProperty(ref field, value); }

    /// <summary>是否显示地区筛选</summary>
    public bool IsShowRegion { get; set => SetProperty(ref field, value); }

    /// <summary>是否显示语言筛选</summary>
    public bool IsShowLanguage { get; set => SetProperty(ref field, value); }

    /// <summary>是否显示编剧筛选</summary>
    public bool IsShowWriter { get; set => SetProperty(ref field, value); }

    /// <summary>是否显示年代筛选</summary>
    public bool IsShowYear { get; set => SetProperty(ref field, value); }

    /// <summary>是否显示年龄分级筛选</summary>
    public bool IsShowAge { get; set => SetProperty(ref field, value); }

    /// <summary>是否显示评分筛选</summary>
    public bool IsShowRating { get; set => SetProperty(ref field, value); }

    /// <summary>是否显示ABCDE分级筛选</summary>
    public bool IsShowVideoGrade { get; set => SetProperty(ref field, value); }

    /// <summary>筛选时是否可多选</summary>
    public bool IsSelectMulti { get; set => SetProperty(ref field, value); }

    /// <summary>是否为隐私频道（隐私锁定时隐藏）</summary>
    public bool IsPrivate { get; set => SetProperty(ref field, value); }

    /// <summary>是否只加载隐私视频</summary>
    public bool IsOnlyPrivate { get; set => SetProperty(ref field, value); }

    /// <summary>是否只加载我的最爱</summary>
    public bool IsOnlyLove { get; set => SetProperty(ref field, value); }

    /// <summary>是否显示在频道栏</summary>
    public bool IsVisible { get; set => SetProperty(ref field, value); }

    /// <summary>是否可以删除</summary>
    public bool CanDelete { get; set => SetProperty(ref field, value); }

    /// <summary>是否可以隐藏</summary>
    public bool CanHide { get; set => SetProperty(ref field, value); }

    /// <summary>是否可以修改加载类型</summary>
    public bool CanChangeLoadType { get; set => SetProperty(ref field, value); }

    /// <summary>是否为自定义频道</summary>
    public bool IsCostomChannel { get; set => SetProperty(ref field, value); }

    /// <summary>是否为尚未保存的新频道</summary>
    public bool IsNewChannel { get; set => SetProperty(ref field, value); }

    /// <summary>是否为当前选中的频道（只用于界面）</summary>
    [JsonIgnore]
    public bool IsChecked { get; set => SetProperty(ref field, value); }

    /// <summary>
    /// 通知界面某个属性已改变（在属性之外修改其内容后调用）
    /// </summary>
    public void SetPropertyChanged(string propertyName)
    {
        // Raises PropertyChanged with the given name even though no value was set. Passing null or
        // an empty string tells WPF bindings that any property of this channel may have changed.
        OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// 复制
    /// </summary>
    public VideoChannel Clone()
    {
        // This is a shallow copy. All properties are strings, bools or an enum, so a later setter
        // call on either object doesn't affect the other. The copy also takes the current
        // IsChecked and IsNewChannel values. Because MemberwiseClone copies the event field, the
        // copy also carries the original's PropertyChanged handlers.
        return (VideoChannel)MemberwiseClone();
    }
}
