/*
 * Syncs NFO metadata between the video library and the video files for the ticked types, in either
 * direction. Import and export follow the same steps: GetVideoTypes checks the choice,
 * GetQueryable builds the filter, and MainDb.ForEach walks it inside a cancellable dialog. Each
 * step skips videos whose file or folder is missing and then reports counts. Import writes parsed
 * NFO data into each database row; export hands each video and the chosen options to
 * VideoNfoCenter.ExportNfoWithImages.
 */
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using eVideo.Server.Models;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using static eVideo.Server.Db;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Window
{
    /// <summary>
    /// NFO 同步：把影视目录中的 NFO 导入影视库，或把影视库信息导出为 NFO 及图片
    /// </summary>
    public partial class ToolVideoNFOSyncWindow : HandyControl.Controls.Window
    {
        public ToolVideoNFOSyncWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 导入 NFO
        /// </summary>
        private void UIImportBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!GetVideoTypes(out bool isMovie, out bool isTvShow))
            {
                return;
            }

            eVideo.UserControl.Dialog.ShowCancelDialog((cancel, dialogUI) =>
            {
                // "none" counts both NFO files that are missing or cannot be parsed and thrown
                // errors. Videos skipped for a missing path or after cancelling are not counted.
                int success = 0, none = 0;
                MainDb.ForEach(GetQueryable(isMovie, isTvShow), video =>
                {
                    if (cancel.IsCancellationRequested || !IsPathExists(video))
                    {
                        return;
                    }
                    dialogUI.SetTitle("正在导入：" + video.Name);
                    try
                    {
                        // True means the video object was filled from the NFO; only then is it
                        // written back.
                        if (VideoNfoCenter.GetNFOInfoWithSetVideo(video))
                        {
                            // IgnoreColumns(true) leaves null columns out of the update.
                            // IsCollection, VideoType and Path are also kept, so an NFO cannot
                            // change a video's type, collection flag or location.
                            MainDb.ORM.Updateable(video).IgnoreColumns(true)
                                .IgnoreColumns(v => new
                                {
                                    v.IsCollection,
                                    v.VideoType,
                                    v.Path,
                                }).ExecuteCommand();
                            Interlocked.Increment(ref success);
                        }
                        else
                        {
                            Interlocked.Increment(ref none);
                        }
                    }
                    catch
                    {
                        Interlocked.Increment(ref none);
                    }
                }, 300, cancel);

                string state = cancel.IsCancellationRequested ? "操作已取消" : "操作已完成";
                MessageBox.Info($"{state}！已从 NFO 更新 {success} 个影视，{none} 个未找到或无法解析 NFO 文件。请刷新影视库查看。");
            }, this, "正在导入，请稍后！");
        }

        /// <summary>
        /// 导出 NFO 及图片
        /// </summary>
        private void UIExportBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!GetVideoTypes(out bool isMovie, out bool isTvShow))
            {
                return;
            }

            // The options are read on the UI thread before the dialog starts; the callback uses
            // these captured values, not the check boxes.
            bool isNfo = UIExportNfoChk.IsChecked == true;
            bool isImage = UIExportImageChk.IsChecked == true;
            bool isUseTitleName = UIUseTitleNameChk.IsChecked == true;
            bool isOverwrite = UIOverwriteChk.IsChecked == true;
            if (!isNfo && !isImage)
            {
                MessageBox.Info("请至少选择导出 NFO 文件或图片！");
                return;
            }

            eVideo.UserControl.Dialog.ShowCancelDialog((cancel, dialogUI) =>
            {
                int success = 0, fail = 0;
                // Counters use Interlocked in case ForEach runs the callback on several threads;
                // the message reads them after it returns.
                MainDb.ForEach(GetQueryable(isMovie, isTvShow), video =>
                {
                    if (cancel.IsCancellationRequested || !IsPathExists(video))
                    {
                        return;
                    }
                    dialogUI.SetTitle("正在导出：" + video.Name);
                    try
                    {
                        // Every image-related pair gets the same two values, so they all follow
                        // the one image check box and the title-name option.
                        if (VideoNfoCenter.ExportNfoWithImages(video,
                            isNfo, isUseTitleName,
                            isImage, isUseTitleName,
                            isImage, isUseTitleName,
                            isImage, isUseTitleName,
                            isOverwrite))
                            Interlocked.Increment(ref success);
                        else
                            Interlocked.Increment(ref fail);
                    }
                    catch
                    {
                        Interlocked.Increment(ref fail);
                    }
                }, 300, cancel);

                string state = cancel.IsCancellationRequested ? "操作已取消" : "操作已完成";
                MessageBox.Info($"{state}！已导出 {success} 个影视，失败 {fail} 个。请到影视目录查看。");
            }, this, "正在导出，请稍后！");
        }

        /// <summary>
        /// 取选中的影视类型，一个都没选时提示并返回 false
        /// </summary>
        private bool GetVideoTypes(out bool isMovie, out bool isTvShow)
        {
            isMovie = UIMovieChk.IsChecked == true;
            isTvShow = UITvShowChk.IsChecked == true;
            if (!isMovie && !isTvShow)
            {
                MessageBox.Info("请至少选择一种影视类型！");
                return false;
            }
            return true;
        }

        private static SqlSugar.ISugarQueryable<Video> GetQueryable(bool isMovie, bool isTvShow)
        {
            // Same type filter as the base-info tool: with both types ticked, both Movie and
            // TVShow rows are included.
            return MainDb.GetQueryable()
                .Where(i => (isMovie && i.VideoType == VideoDBType.Movie) || (isTvShow && i.VideoType == VideoDBType.TVShow));
        }

        /// <summary>
        /// 影视文件（剧集为目录）是否存在
        /// </summary>
        private static bool IsPathExists(Video video)
        {
            // An empty path counts as missing, so such videos are skipped without being counted.
            if (string.IsNullOrWhiteSpace(video.Path))
            {
                return false;
            }
            // TV shows are stored as folders and movies as files, so each needs its own existence
            // check.
            return video.VideoType == VideoDBType.TVShow ? Directory.Exists(video.Path) : File.Exists(video.Path);
        }
    }
}
