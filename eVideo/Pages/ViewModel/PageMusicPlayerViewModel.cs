/*
 * Drives the music player around one FFME MediaElement that is created for manual playback. It
 * exposes commands for play and pause, seeking, next and previous track, cycling the play mode,
 * and opening or closing the desktop lyric and mini windows. Next and previous tracks come from
 * GetNextMusic and GetForeMusic, which read CurrentPlayMusicIndex and the shared
 * GlobalData.MusicConfig play list according to MusicPlayerMode; the commands and the end-of-media
 * handler pass the result to LoadMusic. LoadMusic checks the track against the database and the
 * file system, reopens the media element, and on first use hooks the media events and the main
 * window's slider. Those handlers advance to the next track when playback ends, start or pause the
 * detail page's storyboards when the play state changes, and look up the lyric line that matches
 * the current position.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using eVideo.Server;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.ViewModel;
using eVideo.Window;
using HandyControl.Controls;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Unosquare.FFME;
using Unosquare.FFME.Common;

namespace eVideo.Pages.ViewModel;

/// <summary>
/// 音乐播放器模型
/// </summary>
public class PageMusicPlayerViewModel : ObservableRecipient
{
    public PageMusicDetailsInfoViewModel PageMusicDetailsInfoVM => ViewModelLocator.Instance.PageMusicDetailsInfo;
    public PageMusicPanelViewModel PageMusicMainPanelVM => ViewModelLocator.Instance.PageMusicMainPanel;
    /// <summary>
    /// 音乐播放控件
    /// </summary>
    public MediaElement MediaElement { get; set; }
    public PageMusicPlayerViewModel()
    {
        // With Manual loaded behavior the element does not start by itself, so playback begins
        // only through the explicit Open and Play calls in LoadMusic and the play command.
        MediaElement = new MediaElement() { LoadedBehavior = MediaPlaybackState.Manual };
        MediaElement.RendererOptions.AudioDisableSync = true;
        MediaElement.RendererOptions.UseLegacyAudioOut = true;
    }
    #region 播放模式和相关命令
    /// <summary>
    /// The setter raises no change notification; SetAutoPlayerMode keeps this value, the config
    /// copy, the icon, the tooltip and the looping behavior in step.
    /// </summary>
    public MusicPlayerMode MusicPlayerMode { get; set; }

    /// <summary>
    /// These initial icon and tooltip values are the same ones the ListOrder branch of
    /// SetAutoPlayerMode sets.
    /// </summary>
    private string _MusicPlayerModeIconText = "\uE69F";
    public string MusicPlayerModeIconText
    {
        get => _MusicPlayerModeIconText;
        set { _MusicPlayerModeIconText = value; OnPropertyChanged(nameof(MusicPlayerModeIconText)); }
    }
    private string _MusicPlayerModeToolTip = "顺序播放";
    public string MusicPlayerModeToolTip
    {
        get => _MusicPlayerModeToolTip;
        set { _MusicPlayerModeToolTip = value; OnPropertyChanged(nameof(MusicPlayerModeToolTip)); }
    }
    /// <summary>
    /// Cycles through the modes in a fixed ring: ListOrder to ListLoop to SingleLoop to Random and
    /// back to ListOrder; any other value leaves the mode unchanged.
    /// </summary>
    public ICommand SwitchMusicPlayerModeCommand => new Lazy<RelayCommand>(() =>
    {
        return new RelayCommand(() =>
        {
            switch (MusicPlayerMode)
            {
                case MusicPlayerMode.ListOrder:
                    SetAutoPlayerMode(MusicPlayerMode.ListLoop);
                    break;
                case MusicPlayerMode.ListLoop:
                    SetAutoPlayerMode(MusicPlayerMode.SingleLoop);
                    break;
                case MusicPlayerMode.SingleLoop:
                    SetAutoPlayerMode(MusicPlayerMode.Random);
                    break;
                case MusicPlayerMode.Random:
                    SetAutoPlayerMode(MusicPlayerMode.ListOrder);
                    break;
                default:
                    break;
            }
        });
    }).Value;
    /// <summary>
    /// 设置自动播放模式
    /// </summary>
    public void SetAutoPlayerMode(MusicPlayerMode mode)
    {
        MusicPlayerMode = mode;
        // The mode is also stored in GlobalData.MusicConfig, so code that reads the config sees
        // the same mode.
        GlobalData.MusicConfig.MusicListAutoPlayerMode = mode;
        // Looping is reset to Manual first, and only SingleLoop sets it back to Play, so the
        // element repeats a track only in that mode; MediaElement_MediaEnded skips advancing in
        // SingleLoop to match.
        MediaElement.LoopingBehavior = MediaPlaybackState.Manual;
        switch (mode)
        {
            case MusicPlayerMode.ListOrder:
                MusicPlayerModeIconText = "\uE69F";
                MusicPlayerModeToolTip = "顺序播放";
                break;
            case MusicPlayerMode.ListLoop:
                MusicPlayerModeIconText = "\uE6A9";
                MusicPlayerModeToolTip = "列表循环";
                break;
            case MusicPlayerMode.SingleLoop:
                MusicPlayerModeIconText = "\uE6AC";
                MusicPlayerModeToolTip = "单曲循环";
                MediaElement.LoopingBehavior = MediaPlaybackState.Play;
                break;
            case MusicPlayerMode.Random:
                MusicPlayerModeIconText = "\uE6BA";
                MusicPlayerModeToolTip = "随机播放";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 播放或者暂停命令
    /// </summary>
    public ICommand PlayerOrPauseCommand => new Lazy<RelayCommand<bool?>>(() =>
    {
        return new RelayCommand<bool?>((param) =>
        {
            // Nothing happens until a track has been set on the details view model.
            if (PageMusicDetailsInfoVM.CurrentMusic == null)
            {
                return;
            }
            // True means play; false or null both mean pause.
            if (param == true)
            {
                // While the stream still has data, the current track resumes; once it is at its
                // end, pressing play loads the next track instead. Each FFME call is waited on
                // synchronously.
                if (MediaElement.IsAtEndOfStream == false)
                {
                    MediaElement.Play().GetAwaiter().GetResult();
                    return;
                }
                // If MusicConfig is null, the lifted comparison is false and nothing is loaded.
                if (GlobalData.MusicConfig?.PlayList.Count > 0)
                {
                    LoadMusic(GetNextMusic());
                }
            }
            else
            {
                MediaElement.Pause().GetAwaiter().GetResult();
            }
        });
    }).Value;

    /// <summary>
    /// 设置播放位置命令
    /// </summary>
    public ICommand SetPositionCommand => new Lazy<RelayCommand<TimeSpan?>>(() =>
    {
        return new RelayCommand<TimeSpan?>((param) =>
        {
            // A null position is ignored, and any exception from setting Position is swallowed, so
            // a failed seek leaves playback where it was.
            if (param.HasValue)
            {
                try
                {
                    MediaElement.Position = param.Value;
                }
                catch
                {
                }
            }
        });
    }).Value;

    /// <summary>
    /// 下一首命令  
    /// </summary>
    public ICommand NextCommand => new Lazy<RelayCommand>(() =>
    {
        return new RelayCommand(() =>
        {
            // GetNextMusic can return null, for example at the end of a ListOrder list; LoadMusic
            // then shows the end-of-playback message and closes the media.
            LoadMusic(GetNextMusic());
        });
    }).Value;

    /// <summary>
    /// 上一首命令
    /// </summary>
    public ICommand ForeCommand => new Lazy<RelayCommand>(() =>
    {
        return new RelayCommand(() =>
        {
            // A null result from GetForeMusic, such as an empty list, likewise ends playback
            // through LoadMusic.
            LoadMusic(GetForeMusic());
        });
    }).Value;
    #endregion

    #region 歌词窗口
    private bool _LyricWindowIsOpen;
    /// <summary>
    /// 桌面歌词窗口是否打开
    /// </summary>
    public bool LyricWindowIsOpen
    {
        get => _LyricWindowIsOpen;
        set { _LyricWindowIsOpen = value; OnPropertyChanged(nameof(LyricWindowIsOpen)); }
    }
    public LyricShowWindow LyricShowWindow { get; private set; }
    /// <summary>
    /// 显示  桌面歌词窗口命令
    /// </summary>
    public ICommand ShowLyricWindowCommand => new Lazy<RelayCommand<bool?>>(() =>
    {
        return new RelayCommand<bool?>((param) =>
        {
            // A null parameter counts as closed; the flag and the config value always follow the
            // parameter.
            LyricWindowIsOpen = param.GetValueOrDefault();
            GlobalData.MusicConfig.IsLyricOpen = LyricWindowIsOpen;
            if (param == true)
            {
                // The window is created once and reused while it stays open; closing it sets the
                // reference to null, so the next open builds a new window.
                LyricShowWindow ??= new LyricShowWindow();
                LyricShowWindow.Show();
            }
            else
            {
                LyricShowWindow?.Close();
                LyricShowWindow = null;
                // Closing the lyrics also clears the unlock-window flag and removes the global
                // hook's lyric-unlock event.
                GlobalData.MusicConfig.IsLyricUnLockWindowOpen = false;

                GlobalHook.RemoveMusicLyricUnlockEvent();
            }
        });
    }).Value;
    #endregion

    #region MiniWindow
    private bool _MiniWindowIsOpen;
    public bool MiniWindowIsOpen
    {
        get => _MiniWindowIsOpen;
        set { _MiniWindowIsOpen = value; OnPropertyChanged(nameof(MiniWindowIsOpen)); }
    }
    /// <summary>
    /// 音乐mini播放器命令
    /// </summary>
    public ICommand ShowMiniWindowCommand => new Lazy<RelayCommand<bool?>>(() =>
    {
        return new RelayCommand<bool?>((param) =>
        {
            // As with the lyric window, null counts as closed and the config mirrors the flag.
            MiniWindowIsOpen = param.GetValueOrDefault();
            GlobalData.MusicConfig.IsMiniWindowOpen = MiniWindowIsOpen;
            if (param == true)
            {
                MusicMiniWindow.Instance.Show();
            }
            else
            {
                // Close goes through a null check on Instance, while Show above uses Instance
                // directly.
                MusicMiniWindow.Instance?.Close();
            }
        });
    }).Value;
    #endregion

    #region 获取下一首音乐
    private int GetMusicIndex()
    {
        // Returns the stored index only when it lies inside the play list; for example, index 5
        // with a three-item list gives -1.
        if (CurrentPlayMusicIndex > -1 && CurrentPlayMusicIndex < GlobalData.MusicConfig.PlayList.Count)
        {
            return CurrentPlayMusicIndex;
        }
        return -1;
    }
    private Music GetRandomMusic()
    {
        if (GlobalData.MusicConfig.PlayList?.Count > 0)
        {
            // Random.Next has an exclusive upper bound, so the index runs from 0 to Count-1; the
            // current track can be picked again.
            int index = new Random().Next(0, GlobalData.MusicConfig.PlayList.Count);
            return GlobalData.MusicConfig.PlayList[index];
        }
        return null;
    }
    public Music GetNextMusic()
    {
        switch (MusicPlayerMode)
        {
            case MusicPlayerMode.ListOrder:
            case MusicPlayerMode.ListLoop:
            case MusicPlayerMode.SingleLoop:
                int index = GetMusicIndex();
                // With four items and index 2, the item at index 3 is returned; at index 3, which
                // is the last, or with index -1, the else branch runs.
                if (index > -1 && index + 1 < GlobalData.MusicConfig?.PlayList.Count)
                {
                    return GlobalData.MusicConfig?.PlayList[index + 1];
                }
                else
                {
                    // At the end of the list ListOrder returns null and stops, while ListLoop and
                    // SingleLoop wrap to the first item; SingleLoop steps forward here like a list
                    // mode because repeating is left to the element's looping.
                    if (MusicPlayerMode != MusicPlayerMode.ListOrder)
                    {
                        if (GlobalData.MusicConfig?.PlayList?.Count > 0)
                        {
                            return GlobalData.MusicConfig?.PlayList.FirstOrDefault();
                        }
                    }
                    return null;
                }
            case MusicPlayerMode.Random: return GetRandomMusic();
            default: return null;
        }
    }
    public Music GetForeMusic()
    {
        switch (MusicPlayerMode)
        {
            case MusicPlayerMode.ListOrder:
            case MusicPlayerMode.ListLoop:
            case MusicPlayerMode.SingleLoop:
                int index = GetMusicIndex();
                // Index 0 or an invalid index (-1) wraps to the last item; with four items and
                // index 0 this gives the item at index 3. An empty list gives null.
                return index > 0 ?
                     GlobalData.MusicConfig?.PlayList[index - 1] :
                     GlobalData.MusicConfig.PlayList?.LastOrDefault();
            case MusicPlayerMode.Random: return GetRandomMusic();
            default: return null;
        }
    }
    #endregion

    #region 加载音乐
    /// <summary>当前播放的音乐的索引</summary>
    public int CurrentPlayMusicIndex { get; set; }
    /// <summary>
    /// 加载音乐
    /// </summary>
    /// <param name="basemusic"></param>
    public void LoadMusic(Music basemusic)
    {
        //更新音轨数量
        GlobalData.GetMianWindow().MusicPlayer.UICueTrackBtn.Visibility = basemusic?.CueTracks?.Any() == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        // Along with showing the cue-track button only for music that has cue tracks, any open
        // cue-track popup is closed whenever a track is loaded.
        GlobalData.GetMianWindow().MusicPlayer.UICueTrackPopup.IsOpen = false;

        GlobalData.MusicConfig.MusicPlayerInitalized = true;
        CurrentLyricString = "";
        // The current track is paused before anything else changes, and the lyric text is cleared.
        MediaElement.Pause().GetAwaiter().GetResult();
        AppManager.GC(false);

        // Null means there is no further track: a message is shown, the details view is hidden and
        // the media is closed, with exceptions from those two calls swallowed.
        if (basemusic == null)
        {
            GlobalData.ShowMainWindowGrowlMessage("播放结束", MessageboxImageType.Info);
            try
            {
                GlobalData.GetMianWindow().SwitchShowMusicDetails(false);
                MediaElement.Close().GetAwaiter().GetResult();
            }
            catch (Exception) { }
        }
        else
        {
            //在没有进入音乐列表情况下，添加加载的
            if (GlobalData.MusicConfig.PlayList.Count == 0)
            {
                // When the play list is empty, it is filled from the main panel's current page
                // collection, so next and previous have a list to walk even if no list was opened.
                GlobalData.MusicConfig.AddRangePlayList(PageMusicMainPanelVM.PageJumpHelper.Collection);
            }
            // The play list entry is matched by Path, not by reference.
            var localmusic = GlobalData.MusicConfig.PlayList.FirstOrDefault(i => i.Path == basemusic.Path);
            try
            {
                CurrentPlayMusicIndex = GlobalData.MusicConfig.PlayList.IndexOf(localmusic);
                // A track that is not in the list falls back to index 0, so next and previous
                // continue from the start of the list.
                CurrentPlayMusicIndex = CurrentPlayMusicIndex == -1 ? 0 : CurrentPlayMusicIndex;

                // The record is read fresh from the database by path instead of using the object
                // passed in.
                var newmusic = MusicDb.GetQueryable().Where(i => i.Path == basemusic.Path).First();
                // If no record is found, the last-played entry is cleared, the list entry is
                // removed and the next track is loaded recursively.
                if (newmusic == null)
                {
                    //如果进入了音乐该界面，但是此时已经删除，那么上次播放设置为空
                    GlobalData.MusicConfig.LastPlayMusic = null;
                    GlobalData.MusicConfig.PlayList.Remove(localmusic);
                    LoadMusic(GetNextMusic());
                }
                else
                {

                    // A record whose file is missing gets the same cleanup plus a message, then
                    // loading recurses to the next track.
                    if (!System.IO.File.Exists(newmusic.Path))
                    {
                        GlobalData.MusicConfig.LastPlayMusic = null;
                        GlobalData.MusicConfig.PlayList.Remove(localmusic);
                        GlobalData.ShowMainWindowGrowlMessage(basemusic.FileName + basemusic.ExtenSion + "，文件不存在！", MessageboxImageType.Info);
                        LoadMusic(GetNextMusic());
                        return;
                    }

                    // The media and slider events are attached once, on the first load that
                    // reaches this point.
                    InitMediaEvent();
                    PageMusicDetailsInfoVM.CurrentMusic = newmusic;
                    try
                    {
                        // The element is closed, reopened on the file, given a 100 ms pause and
                        // then played, each step waited on synchronously.
                        MediaElement.Close().GetAwaiter().GetResult();
                        MediaElement.Open(new Uri(newmusic.Path)).GetAwaiter().GetResult();
                        Task.Delay(100).GetAwaiter().GetResult();
                        MediaElement.Play().GetAwaiter().GetResult();
                        // The title stands in as lyric text until the slider handler finds a
                        // matching lyric line.
                        CurrentLyricString = newmusic.Title;
                        // A successful open resets the count of consecutive failures.
                        OpenFailCount = 0;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        GlobalData.ShowMainWindowGrowlMessage(ex.Message, MessageboxImageType.Error);
                        // Each failure tries the next track until the failures reach the play list
                        // length; with three tracks, the third consecutive failure resets the
                        // count and stops instead of trying again.
                        OpenFailCount++;
                        if (OpenFailCount < GlobalData.MusicConfig.PlayList.Count)
                        {
                            NextCommand.Execute(null);
                        }
                        else
                        {
                            OpenFailCount = 0;
                        }
                    }
                }
            }
            finally
            {
                // The play list entry found by path is disposed after the attempt, whatever the
                // outcome; the fresh database record is the one kept as CurrentMusic.
                localmusic?.Dispose();
            }
        }
    }
    /// <summary>
    /// 是否已经初始化事件
    /// </summary>
    private bool IsInitMediaEvent = false;
    /// <summary>
    /// 连续打开失败的次数
    /// </summary>
    private int OpenFailCount = 0;
    /// <summary>
    /// 播放开始的时候初始动画
    /// </summary>
    private bool StyliIsPlayed = false;
    private void InitMediaEvent()
    {
        if (IsInitMediaEvent) return;
        IsInitMediaEvent = true;
        MediaElement.MediaEnded += MediaElement_MediaEnded;
        MediaElement.MediaClosed += MediaElement_MediaClosed;
        MediaElement.MediaStateChanged += MediaElement_MediaStateChanged;
        // The main window's music slider is hooked as well; its value changes drive the lyric
        // lookup.
        GlobalData.GetMianWindow().MusicPlayer.UISlider.ValueChanged += UISlider_ValueChanged;
    }
    private void MediaElement_MediaStateChanged(object sender, MediaStateChangedEventArgs e)
    {
        // Play starts the stylus storyboard once and resumes the disk spin if animations are
        // enabled; Pause, Close and Stop run the reverse stylus storyboard only after a forward
        // run, and always pause the disk. StyliIsPlayed records which of the two storyboards ran
        // last.
        switch (e.MediaState)
        {
            case MediaPlaybackState.Play:
                if (StyliIsPlayed == false)
                {
                    GlobalTabPage.Instance.MusicDetailsInfoPage?.storyboardStyli.Begin();
                    StyliIsPlayed = true;
                }
                if (GlobalData.Config.IsEnableMusicAnimation)
                {
                    GlobalTabPage.Instance.MusicDetailsInfoPage?.storyboardDisk.Resume();
                }
                break;
            case MediaPlaybackState.Pause:
            case MediaPlaybackState.Close:
            case MediaPlaybackState.Stop:
                if (StyliIsPlayed)
                {
                    GlobalTabPage.Instance.MusicDetailsInfoPage?.storyboardStyli2.Begin();
                    StyliIsPlayed = false;
                }
                GlobalTabPage.Instance.MusicDetailsInfoPage?.storyboardDisk.Pause();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// This throttles the lyric lookup: values 0, 0.5 and 1.0 each add 0.5 and return, and at 1.5
    /// the counter resets, so the lookup runs on every fourth ValueChanged event.
    /// </summary>
    private double SliderValue = 0;
    public void UISlider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
    {
        if (SliderValue <= 1)
        {
            SliderValue += 0.5;
            return;
        }
        SliderValue = 0;

        try
        {
            // Runs on the UI dispatcher and returns at once unless media is playing, the locator
            // exists and the lyrics count as valid.
            System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
            {
                if (!MediaElement.IsPlaying || ViewModelLocator.Instance == null || !GetLrcIsValid()) return;
                // The position is formatted as minutes, seconds and tenths, such as 01:23.4, and
                // the first lyric whose LrcTime contains that text is used, matching by substring
                // rather than equality.
                var s = MediaElement.Position.ToString("mm\\:ss\\.f");
                var lrcitems = ViewModelLocator.Instance.PageMusicDetailsInfo.MusicLrcItems?.FirstOrDefault(i => i.LrcTime.Contains(s));
                if (lrcitems != null)
                {
                    GlobalTabPage.Instance.MusicDetailsInfoPage?.SetLyric(lrcitems);
                    CurrentLyricString = lrcitems.LrcString;
                }
            });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// This runs on every close, including the Close that comes before each Open in LoadMusic.
    /// </summary>
    private void MediaElement_MediaClosed(object sender, EventArgs e)
    {
        PageMusicDetailsInfoVM.EmbedLrcAndPic();
    }
    private void MediaElement_MediaEnded(object sender, EventArgs e)
    {
        // The handler advances only at a real end of stream and not in SingleLoop, where the
        // element's own looping replays the track.
        if (MediaElement.IsAtEndOfStream && MusicPlayerMode != MusicPlayerMode.SingleLoop)
        {
            LoadMusic(GetNextMusic());
        }
    }
    #endregion
    /// <summary>
    /// 歌词字符串
    /// </summary>
    private string _CurrentLyricString;
    public string CurrentLyricString
    {
        get => _CurrentLyricString;
        set
        {
            _CurrentLyricString = value;
            OnPropertyChanged(nameof(CurrentLyricString));
        }
    }
    /// <summary>
    /// 获取是否是有效值
    /// </summary>
    /// <returns></returns>
    public bool GetLrcIsValid()
    {
        // A lyric list that is null or has fewer than five lines counts as no lyrics, and the list
        // is also treated as invalid while MusicLrcItemsChangeing is set.
        if (ViewModelLocator.Instance.PageMusicDetailsInfo.MusicLrcItems == null
            || ViewModelLocator.Instance.PageMusicDetailsInfo.MusicLrcItems.Count < 5)
        {
            return false;
        }
        if (ViewModelLocator.Instance.PageMusicDetailsInfo.MusicLrcItemsChangeing)
            return false;
        return true;
    }
}
