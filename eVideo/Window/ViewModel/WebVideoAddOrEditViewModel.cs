using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Server.Models.Json;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.ViewModel;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Window.ViewModel;

/// <summary>
/// 网络影视添加/编辑窗口的视图模型
/// </summary>
public class WebVideoAddOrEditViewModel : ObservableRecipient
{
    private WebVideoAddOrEditWindow View { get; }

    private WebVideo _CurrentWebVideo;

    /// <summary>
    /// 正在编辑的网络影视
    /// </summary>
    public WebVideo CurrentWebVideo
    {
        get => _CurrentWebVideo;
        set
        {
            _CurrentWebVideo = value;
            OnPropertyChanged(nameof(CurrentWebVideo));
        }
    }

    /// <summary>
    /// 窗口模式：添加、编辑，保存后为 Save，删除后为 Delete
    /// </summary>
    public EditMode EditMode { get; set; }

    public WebVideoAddOrEditViewModel(WebVideo webVideo, EditMode mode, WebVideoAddOrEditWindow view)
    {
        View     = view;
        EditMode = mode;
        if (mode == EditMode.Edit && webVideo != null)
        {
            //编辑数据库中的副本，取消时不改动列表中的对象
            CurrentWebVideo = WebVideoDb.GetQueryable().Where(i => i.ID == webVideo.ID).First() ?? webVideo.Clone();
        }
        else
        {
            CurrentWebVideo = webVideo ?? new WebVideo();
        }

        CurrentWebVideo.Episodes ??= new();
    }

    public ICommand SaveCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        if (string.IsNullOrWhiteSpace(CurrentWebVideo.Title))
        {
            MessageBox.Show("标题不能为空！");
            return;
        }

        CurrentWebVideo.Title = CurrentWebVideo.Title.Trim();

        //去掉空行
        foreach (var episode in CurrentWebVideo.Episodes.Where(i => string.IsNullOrWhiteSpace(i.Title) && string.IsNullOrWhiteSpace(i.Url)).ToList())
        {
            CurrentWebVideo.Episodes.Remove(episode);
        }

        //只填了标题或网址的行：像批量添加那样补上“第N集”的标题和空网址
        for (int i = 0; i < CurrentWebVideo.Episodes.Count; i++)
        {
            if (string.IsNullOrWhiteSpace(CurrentWebVideo.Episodes[i].Title)) CurrentWebVideo.Episodes[i].Title = $"第{i + 1}集";
            CurrentWebVideo.Episodes[i].Url ??= "";
        }

        if (EditMode == EditMode.Add)
        {
            var title = CurrentWebVideo.Title;
            if (WebVideoDb.GetQueryable().Any(i => i.Title == title)
                && MessageBox.Ask(title + " 已存在，是否继续添加？") != MessageBoxResult.OK)
                return;
        }

        string oldPoster = CurrentWebVideo.Image;

        if (EditMode == EditMode.Add)
        {
            CurrentWebVideo = WebVideoDb.GetInsertable(CurrentWebVideo).ExecuteReturnEntity();
        }
        else
        {
            WebVideoDb.Update(CurrentWebVideo);
        }

        //把选择的图片保存为海报缓存
        if (!string.IsNullOrWhiteSpace(oldPoster))
        {
            try
            {
                string poster = AppPathInfo.GetWebVideoItemPosterPathByID(CurrentWebVideo.ID);
                if (poster != oldPoster)
                    ImageHelper.SaveToSkia(oldPoster, poster, GlobalData.Config.IsZipCover);
            }
            catch (Exception)
            {
            }
        }

        if (EditMode == EditMode.Add && ViewModelLocator.Instance.PageWebVideoMainPanelViewModel.PageJumpHelper?.Collection?.Count > 0)
        {
            ViewModelLocator.Instance.PageWebVideoMainPanelViewModel.PageJumpHelper?.Collection?.Insert(0, CurrentWebVideo.Clone());
        }
        else
        {
            WebVideo.UpdateUI(CurrentWebVideo);
        }

        EditMode = EditMode.Save;
        View.Close();
    })).Value;

    public ICommand DeleteCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        if (MessageBox.Ask($"是否删除{CurrentWebVideo.Title}？", "删除") != MessageBoxResult.OK) return;

        WebVideoDb.Delete(CurrentWebVideo);
        WebVideo.UpdateUI(CurrentWebVideo, true);
        EditMode = EditMode.Delete;
        View.Close();
    })).Value;

    public ICommand CloseCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        EditMode = EditMode.Cancel;
        View.Close();
    })).Value;

    private string _BatchAddText;

    /// <summary>
    /// 批量添加剧集的文本
    /// </summary>
    public string BatchAddText
    {
        get => _BatchAddText;
        set
        {
            _BatchAddText = value;
            OnPropertyChanged(nameof(BatchAddText));
        }
    }

    /// <summary>
    /// 批量添加剧集：每行一集，“标题$网址”（也可用英文或中文逗号、制表符分隔），只有网址时标题为“第N集”
    /// </summary>
    public ICommand BatchAddEpisodesCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        if (string.IsNullOrWhiteSpace(BatchAddText)) return;

        foreach (var line in BatchAddText.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var parts = line.Split(new[] { '$', ',', '，', '\t' }, 2);
            var url   = parts[^1].Trim();
            if (url.Length == 0) continue;
            var title = parts.Length > 1 ? parts[0].Trim() : "";
            if (title.Length == 0) title = $"第{CurrentWebVideo.Episodes.Count + 1}集";
            CurrentWebVideo.Episodes.Add(new WebEpisode { Title = title, Url = url });
        }

        BatchAddText = "";
    })).Value;

    /// <summary>
    /// 删除一集（参数为该集，表格的新行占位对象不处理）
    /// </summary>
    public ICommand DeleteEpisodeCommand => new Lazy<RelayCommand<object>>(() => new RelayCommand<object>(p =>
    {
        if (p is WebEpisode episode) CurrentWebVideo.Episodes.Remove(episode);
    })).Value;

    /// <summary>
    /// 选择本地图片作为海报
    /// </summary>
    public ICommand SelectImageCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        if (ImageHelper.SelectLocalImageFile(out var file))
        {
            CurrentWebVideo.Image = file;
        }
    })).Value;

    /// <summary>
    /// 输入网址下载海报
    /// </summary>
    public ICommand GetImageByInputBoxUrlCommand => new Lazy<RelayCommand>(() => new RelayCommand(async () =>
    {
        var file = await VideoCenter.ShowGetImageByInputBoxUrlDialog(View);
        if (!file.IsNothing()) CurrentWebVideo.Image = file;
    })).Value;
}
