/*
 * Code-behind for a WPF grid of Video rows that runs right-click menu commands on the selected
 * rows. Commands that act on several rows go through ForeachDataGridSelecteds. It shows a
 * cancellable wait dialog, wraps the per-row work in one MainDb transaction and swallows each
 * row's exception, so one bad row does not stop the rest. Every handler first returns if nothing
 * is selected or if GlobalData.IsLockOnlyPlayAndTips() reports a lock. Play, edit of a single row
 * and open-folder act only on SelectedItem. Delete removes rows one at a time until SelectedItem
 * is no longer a Video.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ATL;

using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.Window;
using System.Linq.Expressions;
using eVideo.ViewModel;
using System.Collections.ObjectModel;
using MovieInfo = eVideo.Server.Models.MovieInfo;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.UserControl
{
    /// <summary>
    /// VideoDataGrid.xaml 的交互逻辑
    /// </summary>
    public partial class VideoDataGrid : Grid
    {
        public VideoDataGrid()
        {
            InitializeComponent();
        }

        #region 导航功能

        /// <summary>
        /// 遍历选中
        /// </summary>
        /// <param name="action"></param>
        /// <param name="isDispatcherInVoke"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        async Task ForeachDataGridSelecteds(Action<Video> action, bool isDispatcherInVoke, CancellationTokenSource cancellationToken = null)
        {
            if (UIDataGrid.SelectedItem == null)
            {
                return;
            }

            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }

            // Cast is deferred, so SelectedItems is read only when the loop inside the dialog
            // callback enumerates it.
            var videos = UIDataGrid.SelectedItems.Cast<Video>();

            await Dialog.ShowCancelDialogAsync(cancel =>
            {
                if (cancellationToken != null)
                {
                    // Links the dialog's cancel button to the caller's source, so one press stops
                    // both the loop and any long call that holds that source.
                    cancel.Token.Register(() => cancellationToken.Cancel());
                }
                // All database writes made by the actions share this transaction. Rows handled
                // before a cancel are still committed, because the break leads straight to
                // CommitTran.
                MainDb.ORM.BeginTran();
                foreach (Video video in videos)
                {
                     
                    // Cancellation is checked only between rows; an action that has already
                    // started runs to its end.
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    try
                    {
                        if (isDispatcherInVoke)
                        {
                            // Invoke blocks until the action finishes on the UI thread, so rows
                            // are still handled one after another and in order.
                            Application.Current.Dispatcher.Invoke(() => { action(video); }, System.Windows.Threading.DispatcherPriority.Background);
                        }
                        else
                        {
                            action(video);
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
                MainDb.ORM.CommitTran();
            }, Application.Current.MainWindow, "请稍后！");
            GlobalTabPage.Instance.ClearJournal();
            MessageBox.Info("操作已完成！");
        }

        #endregion

        #region 右键菜单

        /// <summary>
        /// Sets one flag or grade column on every selected video, both on the in-memory object and
        /// in the database. The menu header picks the column and value. For example, "取消私密" gives
        /// IsPrivate = false, and "C" stores the string "C" in ABCDE. A header not listed throws.
        /// </summary>
        private async void UIRightMenuSetAs_Click(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItem == null)
            {
                return;
            }

            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }

            if (sender is MenuItem item)
            {
                object value = null;
                string cloumn = "";
                switch (item.Header as string)
                {
                    case "最爱":
                        value = true;
                        cloumn = "IsLove";
                        break;
                    case "取消最爱":
                        value = false;
                        cloumn = "IsLove";
                        break;
                    case "私密":
                        value = true;
                        cloumn = "IsPrivate";
                        break;
                    case "取消私密":
                        value = false;
                        cloumn = "IsPrivate";
                        break;
                    case "看过":
                        value = true;
                        cloumn = "IsSeen";
                        break;
                    case "取消看过":
                        value = false;
                        cloumn = "IsSeen";
                        break;
                    case "A":
                    case "B":
                    case "C":
                    case "D":
                    case "E":
                    case "N":
                        // The letter headers share the ABCDE column, and the header text itself is
                        // stored as the value.
                        cloumn = "ABCDE";
                        value = item.Header;
                        break;
                    default:
                        throw new Exception("无效参数");
                }

                // Updates a single column for one row by id; the id is an int, so it is written
                // straight into the where text.
                void alf( string setColunm, object value, int id) {

                    MainDb.ORM.Updateable<Video>().SetColumns(setColunm, value).Where($"id=={id}").ExecuteCommand();
                }

                await ForeachDataGridSelecteds(video =>
                {
                    // Reflection needs a Video property whose name equals the column string
                    // exactly; otherwise GetProperty returns null and the row is skipped by the
                    // loop's catch. The action runs on the dispatcher (true below), so the grid
                    // shows the new value.
                    video.GetType().GetProperty(cloumn).SetValue(video, value);
                    alf(cloumn, value, video.ID);
                }, true);
            }
        }

        /// <summary>
        /// Runs a batch tool on the selected videos, chosen by the menu header. Headers that match
        /// no case do nothing.
        /// </summary>
        private async void UIRightMenuTool_Click(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItem == null)
            {
                return;
            }

            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }

            if (sender is MenuItem item)
            {
                switch (item.Header as string)
                {
                    case "匹配明星库主名称":
                        // Re-reads each video from the database, passes its actor, director and
                        // writer values through ScraperWindow.MatchPersonNameInPersonLib, then
                        // writes back only those three columns.
                        await ForeachDataGridSelecteds(video =>
                        {
                            try
                            {
                                var v = MainDb.GetQueryable()
                                    .Where(i => i.ID == video.ID)
                                    .First();
                                if (v != null)
                                {
                                    ScraperWindow.MatchPersonNameInPersonLib(v.Actors);
                                    ScraperWindow.MatchPersonNameInPersonLib(v.Directors);
                                    ScraperWindow.MatchPersonNameInPersonLib(v.Writers);

                                    MainDb.GetUpdateable(v).UpdateColumns(i => new
                                    {
                                        i.Actors,
                                        i.Directors,
                                        i.Writers
                                    }).ExecuteCommand();
                                }
                            }
                            catch { }
                        }, false);
                        break;
                    case "导出NFO及图集":
                        // Answering OK here sets isUseDefualtFileName to false; any other answer
                        // sets it to true.
                        bool isUseDefualtFileName = MessageBox.Ask("是否使用movie/tvshow文件名？否则为文件名.nfo") != MessageBoxResult.OK;
                        bool isNfo = MessageBox.Ask("是否导出Nfo文件？") == MessageBoxResult.OK;
                        bool isPoster = MessageBox.Ask("是否导出图片？") == MessageBoxResult.OK;
                        bool isOverwirte = MessageBox.Ask("是否允许覆盖已存在的文件？") == MessageBoxResult.OK;
                        // With neither NFO nor images chosen there is nothing to export, so the
                        // run stops before any dialog opens.
                        if (!isPoster && !isNfo)
                        {
                            MessageBox.Info("操作已取消！");
                            return;
                        }
                        await ForeachDataGridSelecteds(video =>
                        {
                            if (string.IsNullOrWhiteSpace(video.Path))
                            {
                                return;
                            }

                            // The when guards skip a movie whose file is missing and a TV show
                            // whose folder is missing. Any other type, or an existing path,
                            // matches no case and goes on to the export.
                            switch (video.VideoType)
                            {
                                case VideoDBType.Movie when !File.Exists(video.Path):
                                case VideoDBType.TVShow when !Directory.Exists(video.Path):
                                    return;
                            }

                            try
                            {
                                // The same file-name flag goes to all four name parameters, and
                                // isPoster turns on all three image exports together.
                                VideoNfoCenter.ExportNfoWithImages(video,
                                    isNfo, isUseDefualtFileName,
                                    isPoster, isUseDefualtFileName,
                                    isPoster, isUseDefualtFileName,
                                    isPoster, isUseDefualtFileName,
                                    isOverwirte);
                            }
                            catch { }
                        }, false);
                        break;
                    case "重新匹配NFO":
                        // Runs on the dispatcher because GetNFOInfoWithSetVideo fills the bound
                        // Video object in place. The row is saved only when it returns true.
                        await ForeachDataGridSelecteds(video =>
                        {
                            if (VideoNfoCenter.GetNFOInfoWithSetVideo(video))
                            {
                                // The true argument leaves null-valued columns untouched. The
                                // listed columns are never written, so the stored kind, collection
                                // flag and path are kept even if the NFO data differs.
                                MainDb.ORM.Updateable(video).IgnoreColumns(true)
                                    .IgnoreColumns(v => new
                                    {
                                        v.IsCollection,
                                        v.VideoType,
                                        v.Path,
                                    }).ExecuteCommand();
                            }
                        }, true);
                        break;
                    case "重新生成封面缩略图":
                        // Rebuilds missing images. Collections regenerate thumbnails for episodes
                        // whose poster file is missing. Single videos fall back to an FFmpeg frame
                        // when no poster image exists.
                        await ForeachDataGridSelecteds(video =>
                        {
                            if (video.IsCollection)
                            {
                                try
                                {
                                    // Uses the stored show info when there is one; otherwise it
                                    // scans the show folder again. Either way, the result is saved
                                    // back with the video.
                                    var mediaInfo = TvShowInfoDb.GetQueryable().First(i => i.MainId == video.ID);
                                    mediaInfo = mediaInfo ?? VideoCenter.GetTvShowInfo(video.Path);
                                    if (mediaInfo != null)
                                    {
                                        foreach (var season in mediaInfo.Seasons)
                                        {
                                            foreach (var episode in season.Episodes)
                                            {
                                                if (!File.Exists(episode.Poster))
                                                {
                                                    VideoCenter.GetEpisodeThumbnail(episode, true);
                                                }
                                            }
                                        }
                                        TvShowInfoDb.SaveTvShowInfo(mediaInfo, video);
                                    }
                                }
                                catch { }
                            }
                            else
                            {
                                try
                                {
                                    video.FetchVideoImage(VideoGetImagePathMode.Poster);

                                    if (!File.Exists(video.Image))
                                    {
                                        // .Result blocks this row until FFmpeg finishes, so rows
                                        // stay one at a time.
                                        var cover = VideoCenter.TryGetVideoThumbnailByFFMpeg(video).Result;
                                        if (File.Exists(cover) && !string.IsNullOrWhiteSpace(cover))
                                        {
                                            // The grabbed frame is copied to this video's poster
                                            // path, keyed by its ID. This is skipped when FFmpeg
                                            // already wrote to that same path, so a file is never
                                            // copied onto itself.
                                            var path0 = AppPathInfo.GetVideoItemImagePathByID(VideoGetImagePathMode.Poster, video.ID);
                                            if (path0 != cover)
                                            {
                                                //可能会存在缓存复制，如果ffmpeg生成的文件是其他缓存的，则会故障
                                                ImageHelper.SaveToSkia(cover, path0, GlobalData.Config.IsZipCover);
                                            }
                                        }
                                    }


                                }
                                catch { }
                            }


                        }, false);
                        break;
                    case "重新生成电影剧情预览":
                        // This source is given both to the loop and to the FFmpeg call, so
                        // cancelling the dialog also cuts short the preview being made for the
                        // current movie.
                        var cancel = new CancellationTokenSource();
                        await ForeachDataGridSelecteds(video =>
                        {
                            // Collections have no single movie file, so they are skipped.
                            if (!video.IsCollection)
                            {
                                try
                                {
                                    _ = VideoCenter.TryGetMovieThumbsByFFMpeg(video.Path, cancel).ConfigureAwait(false).GetAwaiter().GetResult();
                                }
                                catch { }
                            }
                        }, false, cancel);
                        break;
                    case "重新获取影片/剧集文件信息":
                        // Reads file details from disk again: the show structure for collections,
                        // the media info for single files. Each result is saved only when the read
                        // returns one.
                        await ForeachDataGridSelecteds(video =>
                        {
                            if (video.IsCollection)
                            {
                                try
                                {
                                    var tvShowInfo = VideoCenter.GetTvShowInfo(video.Path);
                                    if (tvShowInfo != null)
                                    {
                                        TvShowInfoDb.SaveTvShowInfo(tvShowInfo, video);
                                    }
                                    
                                }
                                catch { }
                            }
                            else
                            {
                                try
                                {
                                    var mediaInfo = VideoCenter.GetMovieInfo(video.Path);
                                    if (mediaInfo != null)
                                    {
                                        MovieInfoDb.SaveMovieInfo(mediaInfo, video);
                                    }
                                }
                                catch { }
                            }
                        }, false);
                        break;
                }
            }
        }

        /// <summary>
        /// Plays only SelectedItem, even when several rows are selected, and does not check the
        /// lock.
        /// </summary>
        private void UIRightMenuPlayerList_Click(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItem is Video item)
            {
                item.PlayCommand.Execute(null);
            }
        }

        /// <summary>
        /// With several rows selected, it asks once for a set of column changes and applies that
        /// same update to each row by id. With one row, it opens the normal editor.
        /// </summary>
        private async void UIRightMenuEdit_Click(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItem == null)
            {
                return;
            }

            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }


            if (UIDataGrid.SelectedItems.Count > 1)
            {
                var res = await EControl.Controls.Dialog.ShowGetResult<WhereSetVideoViewModel>(Application.Current.MainWindow, new WhereSetVideo());
                // When the dialog is not saved, nothing is written.
                if (res.IsSave)
                {
                    await ForeachDataGridSelecteds(item =>
                    {
                        var id = item.ID;
                        res.ResultContent.GetUpdateable()
                            .Where("id=@id", new { id }).ExecuteCommand();
                    }, false);

                    // The bulk update writes to the database only and does not change the loaded
                    // Video objects, so the grid keeps old values until it is refreshed.
                    MessageBox.Success("批量更新完成，请手动刷新查看！");
                }
            }
            else
            {
                if (UIDataGrid.SelectedItem is Video item)
                {
                    item.EditCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Opens the folder of SelectedItem only.
        /// </summary>
        private void UIRightMenuOpenFolderList_Click(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItem == null)
            {
                return;
            }
            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }

            if (UIDataGrid.SelectedItem is Video item)
            {
                item.OpenFolderCommand.Execute(null);
            }
        }

        /// <summary>
        /// Deletes the selected videos from the library and from disk. Both confirmations must be
        /// answered Yes, or nothing happens.
        /// </summary>
        private void UIRightMenuDeleteFileList_Click(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItem == null)
            {
                return;
            }
            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }

            if (MessageBox.Show(@"确定要从本地磁盘中删除选中的文件或文件夹吗？", "删除文件", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            if (MessageBox.Show(@"删除文件或文件夹将无法恢复，是否继续？", "删除文件", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            Delete(true);
        }

        private void UIRightMenuDeleteListList_Click(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItem == null)
            {
                return;
            }

            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }

            // Only an explicit No aborts here, unlike the Yes-only checks used for deleting files.
            if (MessageBox.Show("确定要删除选中的内容吗？", "删除列表", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            Delete(false);
        }

        /// <summary>
        /// Removes every selected video, one at a time, from the page collection and from the
        /// database, and, when isDeleteFile is true, deletes its file or folder. It loops on
        /// SelectedItem rather than on a copy of the selection. Each pass must remove the current
        /// item from what the grid shows, because the loop ends only once SelectedItem is no longer
        /// a Video.
        /// </summary>
        void Delete(bool isDeleteFile)

        {
            // Checked again here as well, because Delete can be called without going through the
            // menu handlers.
            if (UIDataGrid.SelectedItem == null)
            {
                return;
            }

            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }

            #region 当前视频列表
            Dialog.ShowCancelDialog(cancel =>
            {
                // The whole loop runs on the UI thread, because it reads SelectedItem and changes
                // the bound collection.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    while (true)
                    {
                        if (UIDataGrid.SelectedItem is Video item)
                        {
                            if (cancel.IsCancellationRequested)
                            {
                                // Returning leaves the outer lambda, so a cancelled delete also
                                // skips ClearJournal below.
                                return;
                            }
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                //删除PageCollection列表元素
                                ViewModelLocator.Instance.PageVideoMainPanelViewModel.PageJumpHelper.Collection.Remove(item);
                                // Database rows are removed before the file, so a file that cannot
                                // be deleted still leaves the library entry gone.
                                MainDb.DeleteVideoAndData(item);//删除相关联的数据

                                if (isDeleteFile)
                                {
                                    try
                                    {
                                        // A collection is a folder and is deleted recursively with
                                        // everything in it; a single video deletes just its file.
                                        // Errors such as a missing path are ignored.
                                        if (item.IsCollection)
                                        {
                                            Directory.Delete(item.Path, true);
                                        }
                                        else
                                        {
                                            File.Delete(item.Path);
                                        }
                                    }
                                    catch { }
                                }
                            }, System.Windows.Threading.DispatcherPriority.Background);
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Runs once, after the last selected row has been removed.
                    GlobalTabPage.Instance.ClearJournal();

                });
            }, Application.Current.MainWindow, "请稍后！");
            #endregion
        }



        #endregion
    }
}
