using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Helper;
using eVideo.ViewModel;
using SqlSugar;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Window.ViewModel;

/// <summary>
/// 影视系列添加/编辑窗口的视图模型（保存与删除由窗口完成）
/// </summary>
public class VideoSeriesAddOrEditViewModel : ObservableRecipient
{
    private VideoSeriesAddOrEditWindow View { get; }

    private Series _CurrentSeries;

    /// <summary>
    /// 正在编辑的系列
    /// </summary>
    public Series CurrentSeries
    {
        get => _CurrentSeries;
        set
        {
            _CurrentSeries = value;
            OnPropertyChanged(nameof(CurrentSeries));
        }
    }

    /// <summary>
    /// 窗口模式：添加、编辑，保存后为 Save
    /// </summary>
    public EditMode EditMode { get; set; }

    /// <summary>
    /// 编辑前的系列名称（改名后据此更新影片的系列）
    /// </summary>
    public string historySeriesName { get; set; }

    private bool _IsEditModel;

    /// <summary>
    /// 是否为编辑模式
    /// </summary>
    public bool IsEditModel
    {
        get => _IsEditModel;
        set
        {
            _IsEditModel = value;
            OnPropertyChanged(nameof(IsEditModel));
        }
    }

    private bool _IsSycnVideoDB;

    /// <summary>
    /// 是否已按关键词匹配过影视库（添加系列前必须匹配）
    /// </summary>
    public bool IsSycnVideoDB
    {
        get => _IsSycnVideoDB;
        set
        {
            _IsSycnVideoDB = value;
            OnPropertyChanged(nameof(IsSycnVideoDB));
        }
    }

    /// <summary>
    /// A null series starts a new one. The trimmed name is captured before any edit so a rename can
    /// still find the old series name.
    /// </summary>
    public VideoSeriesAddOrEditViewModel(Series series, EditMode mode, VideoSeriesAddOrEditWindow view)
    {
        View              = view;
        EditMode          = mode;
        CurrentSeries     = series ?? new Series();
        historySeriesName = CurrentSeries.Name?.Trim();
        IsEditModel       = mode == EditMode.Edit;
    }

    /// <summary>
    /// 把系列应用到影视库：名称包含任一关键词（Include，以“/”分隔）的影片归入本系列
    /// </summary>
    public void UpdateInfoToVideoCommand()
    {
        var seriesName = CurrentSeries.Name.Trim();
        // The keywords are split on '/', trimmed, stripped of blanks and de-duplicated. For
        // example, "Alien/ Aliens /Alien" gives ["Alien", "Aliens"].
        var keys       = VideoCenter.GetSplitStringFilterRepeatList(CurrentSeries.Include, '/')
                                    .Select(i => i.Trim()).Where(i => i.Length > 0).Distinct().ToList();
        if (keys.Count == 0)
        {
            MessageBox.Info("需包含同步的关键词不能为空！");
            return;
        }

        Expressionable<Video> ep = new();
        // The keywords are OR-ed, so a video matches if its name contains any one of them.
        foreach (var key in keys)
        {
            ep.Or(i => i.Name.Contains(key));
        }

        var videos = MainDb.ORM.Queryable<Video>().Where(ep.ToExpression()).ToList();
        // This is set as soon as the query has run, even when nothing matched.
        IsSycnVideoDB = true;
        if (videos.Count == 0)
        {
            MessageBox.Info("影视库中没有名称包含这些关键词的影片！");
            return;
        }

        if (MessageBox.Ask($"找到 {videos.Count} 部影片，是否将它们归入系列“{seriesName}”？", "应用到影片") != MessageBoxResult.OK) return;

        // Every match is moved into this series, including videos that already belonged to another
        // one.
        foreach (var video in videos)
        {
            video.GroupName = seriesName;
        }

        // Only GroupName is written, so other columns of the loaded rows are left as they are in
        // the database.
        MainDb.ORM.Updateable(videos).UpdateColumns(i => new { i.GroupName }).ExecuteCommand();

        // The detail page is refreshed only when it shows this saved series. An unsaved series has
        // no positive ID and is skipped.
        if (CurrentSeries.ID > 0 && ViewModelLocator.Instance.PageSeriesDetailsInfo.CurrentSeries?.ID == CurrentSeries.ID)
        {
            ViewModelLocator.Instance.PageSeriesDetailsInfo.GetAboutVideo();
        }

        MessageBox.Success($"已将 {videos.Count} 部影片归入系列“{seriesName}”！");
    }

    /// <summary>
    /// 选择本地图片作为系列海报
    /// </summary>
    public ICommand SelectImageCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        if (ImageHelper.SelectLocalImageFile(out var file))
        {
            CurrentSeries.Image = file;
        }
    })).Value;
}
