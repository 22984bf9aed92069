/*
 * Manages the list of library folders for one media type, shown in a data grid and saved through
 * FolderManager when the window closes. The constructor loads the list and binds it to the grid.
 * Later edits (add, remove, clear, enable or disable) change only that in-memory collection until
 * Save runs. Removing folders can also delete their videos from MainDb and each folder's scan
 * index file. Scans go through a ScanVideo client created with this window. A separate check lists
 * stored videos whose file or folder no longer exists on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.ComponentModel;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.Data;
using eVideo.MediaCenter;
using System.Collections.ObjectModel;
using ATL;
using SqlSugar;
using System.IO;
using eVideo.Tools.Helper;
using HandyControl.Properties.Langs;
using eVideo.Server.Models;
using static eVideo.Server.Db;
using eVideo.ViewModel;
using eVideo.UserControl;

namespace eVideo.Window;

/// <summary>
/// 视频文件夹管理窗口
/// </summary>
public partial class VideoFolderManagerWindow : HandyControl.Controls.Window
{
    /// <summary>
    /// 目录，缓存类型
    /// </summary>
    MediaType MediaType { get; set; }
    public VideoFolderManagerWindow(MediaType mediaType)
    {
        InitializeComponent();

        // Restores and tracks this window's size through the shared config.
        GlobalData.RegisterWindowSizeConfig(this);

        this.MediaType = mediaType;
        // Only Movie and TvShow set a title; any other media type keeps the title from the XAML.
        switch (mediaType)
        {
            case MediaType.Movie:
                Title = "电影目录管理";
                break;
            case MediaType.TvShow:
                Title = "剧集目录管理";
                break;
        }

        // Falls back to an empty collection so the later calls on Folders never see null.
        Folders = FolderManager.GetFolderManagerItems(mediaType) ?? new ObservableCollection<FolderManagerItem>();
        UIDataGrid.ItemsSource = Folders;

        ScanVideoClien = new(this);
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        // Saves before the base close runs, so the folder edits made in this window are kept on
        // every close.
        Save();
        base.OnClosing(e);
    }

    public ObservableCollection<FolderManagerItem> Folders { get; set; }

    /// <summary>
    /// 增加
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        if (DialogHelper.ShowFolderDialog(out string str, "选择文件夹", ""))
        { 
            // Exact string match, so the same folder typed in different letter case or with a
            // trailing separator counts as new.
            if (Folders.Any(i=>i.FolderPath==str))
            {
                HandyControl.Controls.MessageBox.Info("该目录已存在！", null);
                return;
            }

            // For "D:\Movies\Action", DirName becomes "D:\" and FolderName "Action".
            Folders.Add(new FolderManagerItem()
            {
                DirName = System.IO.Path.GetPathRoot(str),
                FolderName = new DirectoryInfo(str).Name,
                FolderPath = str,
                IsEnable = true,
            });
        }
    }

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void Button_Click_1(object sender, RoutedEventArgs e)
    {
        if (UIDataGrid.SelectedItems?.Count == 0)
        {
            return;
        }
        var bResult = HandyControl.Controls.MessageBox.Show("确定要删除选中的目录吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None);
        if (bResult != MessageBoxResult.Yes)
        {
            return;
        }

        // isDelDb is true when the config says not to ask, or when the user answers Yes to the
        // extra question.
        bool isDelDb = false;
        if (!GlobalData.Config.IsAskDeleteFolderWithDb
          || HandyControl.Controls.MessageBox.Show("是否同时删除数据库？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None) == MessageBoxResult.Yes
          )
        {
            isDelDb = true;
        }


        // This is a lazy query over the current selection, so it is read inside the wait dialog,
        // before the loop below removes any rows.
        var folderList = UIDataGrid.SelectedItems.Cast<FolderManagerItem>().Select(i => i.FolderPath);

        if (isDelDb)
        {
            await Dialog.ShowWaitDialogAsync((Action)(() =>
            {
                // All deletions share one transaction that is committed after every selected
                // folder is done.
                MainDb.ORM.BeginTran();

                foreach (var path in folderList)
                {
                    // Appending the separator keeps sibling folders out: "D:\Movies" becomes
                    // "D:\Movies\", so "D:\Movies2\a.mkv" does not match, while the exact path
                    // "D:\Movies" still matches through the equality test.
                    var prefix = path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? path : path + System.IO.Path.DirectorySeparatorChar;
                    MainDb.GetQueryable().Where(i => i.Path == path || i.Path.StartsWith(prefix)).Select(i => new Video() { ID = i.ID, VideoType = i.VideoType })
                        .ForEach((item) =>
                        {
                            try
                            {
                                // Each video's failure is swallowed, so one bad row does not stop
                                // the rest or keep the transaction from committing.
                                MainDb.DeleteVideoAndData(item);
                            }
                            catch { }
                        }, 300);
                }
                MainDb.ORM.CommitTran();
            }), this, "正在清理数据库，请稍后！");

        }



        // Removing a row from the bound collection also drops it from the grid's selection, so
        // SelectedItem moves to the next selected folder and the loop ends once it is null.
        do
        {
            if (UIDataGrid.SelectedItem is not FolderManagerItem folder)
            {
                break;
            }

            try
            {
                // The index file is deleted on a best-effort basis; a missing file or an IO error
                // still lets the folder be removed from the list.
                File.Delete(AppPathInfo.GetFolderIndexEdbPath(MediaType, folder.FolderPath));
            }
            catch
            {

            }

            Folders.Remove(folder);
        } while (true);
    }

    /// <summary>
    /// 保存目录
    /// </summary>
    public void Save()
    {
        FolderManager.SaveFolderManagerItems(MediaType,this.Folders);
        switch(MediaType)
        {
            case MediaType.Movie:
            case MediaType.TvShow:
                // Once the folders are saved, the video panel rebuilds its folder channel so the
                // change shows there; the other media types need no follow-up.
                ViewModelLocator.Instance.PageVideoMainPanelViewModel.GetWithBuilderFolderChannel();
                break;
            case MediaType.Music: 
            case MediaType.Lyric: 
            case MediaType.Book: 
            case MediaType.Game: 
                break;
        }
    }

    /// <summary>
    /// 删除索引
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Button_Click_3(object sender, RoutedEventArgs e)
    {
        var bResult = HandyControl.Controls.MessageBox.Show("索引可以过滤未发生变动的文件夹加快扫描速度，确定删除索引吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None);
        if (bResult != MessageBoxResult.Yes)
        {
            return;
        }
        try
        {
            // Deletes the whole index folder of this media type, with all its contents. Per the
            // prompt, the index lets a scan skip folders that have not changed, so the next scan
            // reads every folder in full.
            Directory.Delete(AppPathInfo.GetMediaFolderIndexFolderPath(MediaType), true);
            HandyControl.Controls.MessageBox.Success("已将全部索引重置！", null);
        }
        catch (Exception ex)
        {
            HandyControl.Controls.MessageBox.Error("删除失败\n" + ex.Message, null);
        }


        
    }

    private void UIMenuClearDir_Click(object sender, RoutedEventArgs e)
    {
        if (HandyControl.Controls.MessageBox.Show("确定要清空所有目录吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.None)!= MessageBoxResult.Yes)
        {
            return;
        }
        // Clears only the list in memory; the empty list is stored by Save when the window closes.
        this.Folders.Clear();
    }
    /// <summary>
    /// 删除索引
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void UIResetIndex_Click(object sender, RoutedEventArgs e)
    {
        if (UIDataGrid.SelectedItem==null)
        {
            return;
        }
        foreach (var item in UIDataGrid.SelectedItems)
        {
            if (item is not FolderManagerItem folder)
            {
                continue;
            }
            try
            {
                // Deletes only the index file of each selected folder. Failures are ignored, and
                // the success message shows either way.
                File.Delete(AppPathInfo.GetFolderIndexEdbPath(MediaType, folder.FolderPath));
            }
            catch
            {

            }
        }
        HandyControl.Controls.MessageBox.Success("已将选择的目录索引重置！", null);
    }

    /// <summary>
    /// 选中可用
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Button_Click_EnableT(object sender, RoutedEventArgs e)
    {
        if (UIDataGrid.SelectedItem == null)
        {
            return;
        }
        foreach (var item in UIDataGrid.SelectedItems)
        {
            if (item is FolderManagerItem folder)
            {
                // The flag change is kept only when Save runs on close.
                folder.IsEnable = true;
            }
        }
    }

    /// <summary>
    /// 选中禁用
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Button_Click_EnableF(object sender, RoutedEventArgs e)
    {
        if (UIDataGrid.SelectedItem == null)
        {
            return;
        }
        foreach (var item in UIDataGrid.SelectedItems)
        {
            if (item is FolderManagerItem folder)
            {
                folder.IsEnable = false;
            }
        }
    }

    /// <summary>
    /// 扫描客户端
    /// </summary>
    public ScanVideo ScanVideoClien { get; set; }

    /// <summary>
    /// 扫描失效视频
    /// </summary>
    public async void ScanInvalidVideos(List<FolderManagerItem> folders)
    {
        // Rejects both a null list and an empty one.
        if(folders is null or not { Count: > 0 })
        {
            HandyControl.Controls.MessageBox.Info("请添加需要扫描的目录。", null);
            return;
        }

        // Any media type other than Movie is treated as a TV show here.
        var videoDBType = MediaType == MediaType.Movie
            ? VideoDBType.Movie : VideoDBType.TVShow;
        var videos = new List<Video>();

        await Dialog.ShowCancelDialogAsync((cancel) =>
        {
            foreach (var folder in folders)
            {
                // The match is a plain string prefix with no trailing separator, so the list for
                // "D:\Movies" also picks up videos under "D:\Movies2".
                MainDb.ORM.Queryable<Video>()
                .Where(i => i.VideoType == videoDBType && i.Path.StartsWith(folder.FolderPath!))
                .Select(i => new Video()
                {
                    ID = i.ID,
                    Path = i.Path,
                    VideoType = i.VideoType,
                    Name = i.Name,
                }).ForEach((item) =>
                {
                    switch (videoDBType)
                    {
                        case VideoDBType.Movie:
                            // A movie's Path is checked as a file, while a TV show's Path is
                            // checked as a directory below.
                            if (!File.Exists(item.Path))
                            {
                                videos.Add(item);
                            }
                            break;
                        case VideoDBType.TVShow:
                            if (!Directory.Exists(item.Path))
                            {
                                videos.Add(item);
                            }
                            break;
                    }
                }, 300,cancel);
            }
        }, this, "正在扫描，请稍后！");

        if (videos.Count >0)
        {
            // The clean window opens modally, owned by this window, in Invalid mode with the
            // gathered videos; its UIStar element is hidden.
            var videoWindow = new ToolVideoCleanWindow(WindowCleanMode.Invalid)
            {
                Owner = this,
            };
            videoWindow.UIStar.Visibility = Visibility.Collapsed;

            videoWindow.VM.Videos = new ObservableCollection<Video>(videos);
            videoWindow.ShowDialog();
        }
        else
        {
            HandyControl.Controls.MessageBox.Success("扫描完成，未发现失效的影视！", null);
        }


    }



    /// <summary>
    /// 开始扫描
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void UIBeginScanBtn_Click_1(object sender, RoutedEventArgs e)
    {
        if (Folders is null or not { Count: >0 })
        {
            HandyControl.Controls.MessageBox.Info("请添加需要扫描的目录。", null);
            return;
        }

        if (MediaType==MediaType.Movie)
        {
            // Any media type other than Movie goes to the TV show scan. ToList hands the scanner a
            // copy, so later grid edits do not change the list it is given.
            ScanVideoClien.StarMovie(Folders.ToList());
        }else
        {
            ScanVideoClien.StarTvShow(Folders.ToList());
        }
    }

    /// <summary>
    /// 扫描选择的目录
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void UIBeginScanSelectedCommand_Click(object sender, RoutedEventArgs e)
    {
        
        var selected = UIDataGrid.SelectedItems;
        if (selected == null || selected.Count <= 0)
        {
            HandyControl.Controls.MessageBox.Info("请选择需要扫描的目录。", null);
            return;
        }

        if (MediaType == MediaType.Movie)
        {
            ScanVideoClien.StarMovie(selected.Cast<FolderManagerItem>().ToList());
        }
        else
        {
            ScanVideoClien.StarTvShow(selected.Cast<FolderManagerItem>().ToList());
        }
    }
    /// <summary>
    /// 扫描失效文件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BeginScanInvalidCommand_Click(object sender, RoutedEventArgs e)
    {
        // Checks every folder in the list, whether it is enabled or not; ScanInvalidVideos shows
        // the message when the list is null or empty.
        ScanInvalidVideos(Folders?.ToList());
    }

    /// <summary>
    /// 扫描选择的失效文件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BeginScanInvalidSelectedCommand_Click(object sender, RoutedEventArgs e)
    {
        var selected = UIDataGrid.SelectedItems;
        if (selected == null || selected.Count <= 0)
        {
            HandyControl.Controls.MessageBox.Info("请添加需要扫描的目录。", null);
            return;
        }
        ScanInvalidVideos(selected.Cast<FolderManagerItem>()?.ToList());
    }
}
