/*
 * Holds the music player's state and the lyric window's layout as one object, saved to and loaded
 * from the JSON file at SavePath with Newtonsoft.Json. Properties marked JsonIgnore are not
 * written, so they start from their defaults on each run. Only PlayList raises change notification
 * when it is replaced; bindings won't see changes to the other properties. AddRangePlayList merges
 * new songs into the list, keeps each file path in it once, and stores copies instead of the
 * caller's objects.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using eVideo.Data.Enum.Base;
using eVideo.Server.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace eVideo.Data.Model;

/// <summary>
/// 音乐播放器的状态与歌词窗口设置（退出时保存为 json）
/// </summary>
public class MusicConfig : ObservableObject
{
    /// <summary>
    /// Built from the AppPathInfo config folder with the file name appended directly.
    /// </summary>
    public static readonly string SavePath = AppPathInfo.AppConfigFolder + "MusicConfig.json";

    /// <summary>音量</summary>
    public double Volume { get; set; } = 0.5;

    /// <summary>上次播放的音乐</summary>
    public Music LastPlayMusic { get; set; }

    /// <summary>播放列表</summary>
    public ObservableCollection<Music> PlayList { get; set => SetProperty(ref field, value); } = new();

    /// <summary>播放顺序</summary>
    public MusicPlayerMode MusicListAutoPlayerMode { get; set; }

    /// <summary>播放器是否已加载过音乐（本次运行）</summary>
    [JsonIgnore]
    public bool MusicPlayerInitalized { get; set; }

    /// <summary>歌词窗口是否打开</summary>
    public bool IsLyricOpen { get; set; }

    /// <summary>迷你播放窗口是否打开</summary>
    public bool IsMiniWindowOpen { get; set; }

    /// <summary>歌词窗口是否锁定（鼠标穿透）</summary>
    public bool IsLyricLock { get; set; }

    /// <summary>歌词解锁窗口是否打开（本次运行）</summary>
    [JsonIgnore]
    public bool IsLyricUnLockWindowOpen { get; set; }

    /// <summary>歌词解锁窗口的位置（本次运行）</summary>
    [JsonIgnore]
    public Rect UnLockWindowRect { get; set; }

    /// <summary>歌词字体</summary>
    public FontFamily LyricWindowFontFamily { get; set; }

    /// <summary>歌词字号</summary>
    public double LyricWindowFontSize { get; set; } = 36;

    /// <summary>歌词渐变色1</summary>
    public Color LyricWindowFontColor1 { get; set; } = Colors.DeepSkyBlue;

    /// <summary>歌词渐变色2</summary>
    public Color LyricWindowFontColor2 { get; set; } = Colors.White;

    /// <summary>歌词窗口宽度</summary>
    public double LyricWindowWidth { get; set; } = 800;

    /// <summary>歌词窗口高度</summary>
    public double LyricWindowHeight { get; set; } = 120;

    /// <summary>歌词窗口左边位置</summary>
    public double LyricWindowLeft { get; set; } = 200;

    /// <summary>歌词窗口上边位置</summary>
    public double LyricWindowTop { get; set; } = 600;

    /// <summary>
    /// 把音乐加入播放列表（加入副本，已在列表中的同一文件不重复加入）
    /// </summary>
    public void AddRangePlayList(IEnumerable<Music> musics)
    {
        if (musics == null)
            return;
        // Covers a PlayList left null, for example by a JSON file that holds null for it.
        PlayList ??= new();
        // Seeded with the paths already listed. HashSet.Add returns false for a repeat, so a path
        // is skipped whether it was in the list before or appeared earlier in this same batch.
        var paths = new HashSet<string>(PlayList.Select(i => i.Path));
        // ToList snapshots the input first, so passing PlayList itself doesn't change the
        // collection while it is being enumerated.
        foreach (var music in musics.ToList())
        {
            if (music != null && paths.Add(music.Path))
                PlayList.Add(music.Clone());
        }
    }
}
