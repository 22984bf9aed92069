/*
 * Code-behind for a dialog that creates, edits or deletes a video series and keeps open pages in
 * step with the database. A save validates and trims the name, rejects a name that already exists
 * when adding or renaming, and on add requires the series to be matched to the video library
 * first. It then inserts or updates the row; on a rename it moves matching videos' GroupName to
 * the new name. It swaps refreshed clones into the series list and details page and stores the
 * poster under the series ID. Other handlers delete the series, push its info to videos, crop the
 * poster, or scrape metadata and download a poster.
 */
using HandyControl.Controls;

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Button = System.Windows.Controls.Button;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Window;

/// <summary>
/// VideoSeriesAddOrEditWindow.xaml 的交互逻辑
/// </summary>
public partial class VideoSeriesAddOrEditWindow
{
    public ViewModel.VideoSeriesAddOrEditViewModel VM { get; set; }
    public VideoSeriesAddOrEditWindow(eVideo.Data.Enum.Base.EditMode mode, Server.Models.Series series)
    {
        InitializeComponent();
        DataContext = VM = new(series, mode, this);
        switch (mode)
        {
            case eVideo.Data.Enum.Base.EditMode.Add:
                Title = "添加影视系列";
                break;
            case eVideo.Data.Enum.Base.EditMode.Edit:
                Title = "编辑 " + VM.CurrentSeries.Name + " 系列信息";
                VM.IsEditModel = true;
                break;
            default:
                break;
        }
    }
    protected override void OnContentRendered(EventArgs e)
    {
        base.OnContentRendered(e);
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        switch (VM.EditMode)
        {
            case eVideo.Data.Enum.Base.EditMode.Add:
                break;
            case eVideo.Data.Enum.Base.EditMode.Edit:
                break;
            case eVideo.Data.Enum.Base.EditMode.Save:
                break;
            case eVideo.Data.Enum.Base.EditMode.Delete:
                break;
            default:
                break;
        }
    }
    private void UISaveBtn_Click(object sender, RoutedEventArgs e)
    {
        SaveAsync();
    }
    public void SaveAsync()
    {
        if (!ValidateInput()) return;

        // Runs on add, or when the lowercased name differs from historySeriesName. Editing without
        // renaming, or changing only letter case such as "Alien" to "ALIEN", skips it, so the row
        // cannot match itself as a duplicate.
        if (VM.EditMode == eVideo.Data.Enum.Base.EditMode.Add || VM.historySeriesName?.ToLower() != VM.CurrentSeries?.Name?.ToLower())
        {
            if (Server.Db.MainDb.ORM.Queryable<Server.Models.Series>().Where(i => i.Name.ToLower().Equals(VM.CurrentSeries.Name.Trim().ToLower())).Any())
            {
                MessageBox.Info("系列" + VM.CurrentSeries.Name + "已存在！");
                return;
            }
        }
        // 媒体库检查
        if (VM.EditMode == eVideo.Data.Enum.Base.EditMode.Add && VM.IsSycnVideoDB == false)
        {
            MessageBox.Info("当前系列未对影视库进行匹配，请匹配后继续！");
            return;
        }

        // Kept before the insert replaces CurrentSeries with the returned entity, so the poster's
        // source path survives for the copy below.
        var olPath = VM.CurrentSeries.Image;
        // 保存和更新系列
        if (VM.EditMode == eVideo.Data.Enum.Base.EditMode.Add)
        {
            // ExecuteReturnEntity hands back the inserted row, whose ID the poster path and list
            // updates below rely on.
            VM.CurrentSeries = Server.Db.MainDb.ORM.Insertable(VM.CurrentSeries).ExecuteReturnEntity();
        }
        else
        {
            Server.Db.MainDb.ORM.Updateable(VM.CurrentSeries).ExecuteCommand();
            // This compare is case-sensitive, so a case-only rename still moves the videos'
            // GroupName even though the duplicate check skipped it.
            if (VM.EditMode != eVideo.Data.Enum.Base.EditMode.Add && VM.CurrentSeries.Name != VM.historySeriesName)
            {
                Server.Db.MainDb.ORM.Updateable<Server.Models.Video>().Where(i => i.GroupName == VM.historySeriesName).SetColumns(i => i.GroupName == VM.CurrentSeries.Name).ExecuteCommand();
            }
            // The list entry with the same ID gets a clone, so the list holds its own copy rather
            // than the object this dialog keeps editing.
            if (eVideo.ViewModel.ViewModelLocator.Instance.PageSeriesMainPanel.PageJumpHelper.Collection != null)
            {
                for (int i = 0; i < eVideo.ViewModel.ViewModelLocator.Instance.PageSeriesMainPanel.PageJumpHelper.Collection.Count; i++)
                {
                    if (eVideo.ViewModel.ViewModelLocator.Instance.PageSeriesMainPanel.PageJumpHelper.Collection[i].ID == VM.CurrentSeries.ID)
                    {
                        eVideo.ViewModel.ViewModelLocator.Instance.PageSeriesMainPanel.PageJumpHelper.Collection[i] = VM.CurrentSeries.Clone() as Server.Models.Series;
                        break;
                    }
                }
            }
            // The details page is refreshed only if it shows this series. Its background changes
            // only when that page is the current tab, and its related videos are then reloaded.
            if (eVideo.ViewModel.ViewModelLocator.Instance.PageSeriesDetailsInfo.CurrentSeries?.ID == VM.CurrentSeries.ID)
            {
                eVideo.ViewModel.ViewModelLocator.Instance.PageSeriesDetailsInfo.CurrentSeries = VM.CurrentSeries.Clone() as Server.Models.Series;
                if (Data.GlobalTabPage.Instance.IsCurrentPage<eVideo.Pages.PageSeriesDetailsInfo>())
                {
                    eVideo.Data.GlobalData.SetMainWindowBackgroud(VM.CurrentSeries.Image);
                }
                eVideo.ViewModel.ViewModelLocator.Instance.PageSeriesDetailsInfo.GetAboutVideo();
            }
        }

        // 保存海报
        if (!string.IsNullOrWhiteSpace(VM.CurrentSeries.Image))
        {
            try
            {
                // The poster lives at a path derived from the series ID. It is copied only when
                // the source differs from that path, and any exception here is swallowed so the
                // save still completes.
                var ppath = eVideo.Data.AppPathInfo.GetSeriesItemPosterPathByID(VM.CurrentSeries.ID);
                if (olPath != ppath)
                {
                    eVideo.Tools.Helper.ImageHelper.SaveToSkia(olPath, ppath, Data.GlobalData.Config.IsZipCover);
                }
            }
            catch (Exception)
            {
            }

        }
        else
        {
            // With no image set, poster saving is left to
            // VideoSeriesCenter.SaveSeriesPosterByHasVideoPoster.
            eVideo.MediaCenter.VideoSeriesCenter.SaveSeriesPosterByHasVideoPoster(VM.CurrentSeries);
        }

        // A new series goes to the top of the list, but only when the list already has items.
        if (VM.EditMode == eVideo.Data.Enum.Base.EditMode.Add && eVideo.ViewModel.ViewModelLocator.Instance.PageSeriesMainPanel.PageJumpHelper.Collection.Count > 0)
        {
            eVideo.ViewModel.ViewModelLocator.Instance.PageSeriesMainPanel.PageJumpHelper.Collection.Insert(0, (Server.Models.Series)VM.CurrentSeries.Clone());
        }
        // EditMode is set to Save just before closing, marking that the dialog ended with a save.
        VM.EditMode = eVideo.Data.Enum.Base.EditMode.Save;
        this.Close();
    }
    private bool ValidateInput()
    {
        // On an empty name, the user sees a message and false is returned. Otherwise the name is
        // trimmed in place, so the duplicate check and database writes use the trimmed text.
        if (eVideo.Tools.Extension.StringExtension.IsNothing(VM.CurrentSeries.Name))
        {
            MessageBox.Info("系列名称不能为空！");
            return false;
        }
        VM.CurrentSeries.Name = VM.CurrentSeries.Name.Trim();
        return true;
    }

    private void UICancelBtn_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }
    private void UIDeleteBtn_Click(object sender, RoutedEventArgs e)
    {
        // Nothing is deleted unless the user answers OK.
        if (MessageBox.Ask("是否删除" + VM.CurrentSeries.Name + "系列？", "删除") != MessageBoxResult.OK) return;
        eVideo.Server.Db.MainDb.DeleteSeriesAndData(VM.CurrentSeries);
        // After the database delete, the list entry is removed by ID. Navigation then goes to the
        // series library and tab history is cleared, so going back cannot reach the deleted
        // series' page.
        eVideo.ViewModel.ViewModelLocator.Instance.PageSeriesMainPanel.PageJumpHelper.Collection.Remove(eVideo.ViewModel.ViewModelLocator.Instance.PageSeriesMainPanel.PageJumpHelper.Collection.Where(i => i.ID == VM.CurrentSeries.ID).FirstOrDefault());
        Data.GlobalTabPage.Instance.NavigatePage(eVideo.Data.Enum.Base.PageCode.SeriesLib);
        Data.GlobalTabPage.Instance.TabFrameControl.ClearHistory();
        this.Close();
    }

    private void UIUpdateApplyToVideo(object sender, RoutedEventArgs e)
    {
        if (!ValidateInput()) return;
        // The include keyword must be non-empty and not just "/". For example, " / " trims to "/"
        // and is rejected.
        if (eVideo.Tools.Extension.StringExtension.IsNothing(VM.CurrentSeries.Include) || VM.CurrentSeries.Include.Trim() == "/")
        {
            MessageBox.Info("需包含同步的关键词不能为空！");
            return;
        }
        VM.UpdateInfoToVideoCommand();
    }

    private void UICutImageBtn_Click(object sender, RoutedEventArgs e)
    {
        var win = new eVideo.UserControl.ImageClipControl.ImageClipWindow();
        win.SetImage(UIImagePoster.Source);
        win.ShowDialog();
        if (win.IsSave)
        {
            // The cropped image is written to a temporary file that becomes the series image. A
            // later save copies it to the ID-based poster path.
            var ppath = eVideo.Data.AppPathInfo.GetTempEMPFilePath();
            eVideo.Tools.Helper.ImageHelper.SaveImage(win.Result, ppath);
            VM.CurrentSeries.Image = ppath;
        }
    }

    private async void UIScrapingBtn_Click(object sender, RoutedEventArgs e)
    {
        // On a confirmed result, the scraped series fields are copied onto CurrentSeries. The
        // poster downloads inside a wait dialog, and the image changes only if the download
        // succeeds.
        ScraperWindow win = new(VM.CurrentSeries.Name, ScraperLib.Model.Enums.ScraperMediaType.Series) { Owner = this };
        win.ShowDialog();
        if (win.DialogResult == true)
        {
            var obj = win.Result;
            if (obj is ScraperLib.Model.General.Object.Series s)
            {
                ScraperWindow.ConvertSeries(VM.CurrentSeries, s);
                await eVideo.UserControl.Dialog.ShowWaitDialogAsync(() =>
                {
                    if (!eVideo.Tools.Extension.StringExtension.IsNothing(s.PosterUrl))
                    {
                        if (eVideo.Tools.Helper.ImageHelper.TryDownLoadImage(s.PosterUrl, out var path))
                        {
                            VM.CurrentSeries.Image = path;
                        }
                    }
                }, this, "正在下载海报，请稍后！");
            }
        }
    }
}
