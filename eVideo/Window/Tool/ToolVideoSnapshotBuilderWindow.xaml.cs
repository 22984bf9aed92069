/*
 * Holds three buttons, and each one runs a batch job over the main video database inside a
 * cancellable dialog. Each job passes the dialog's cancel token and 300 to a ForEach helper. It
 * sets the dialog title to the current item and shows an info box once the loop returns. The first
 * job fills in missing movie posters, the second makes missing TV episode thumbnails, and the
 * third makes movie thumbnail frames. An exception on one item is caught inside that item's body,
 * so the loop goes on to the next.
 */
using eVideo.Data;
using eVideo.Tools.Extension;
using eVideo.Tools.Language;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace eVideo.Window
{
    /// <summary>
    /// ToolVideoSnapshotBuilderWindow.xaml 的交互逻辑
    /// 视频快照工具构建器
    /// </summary>
    public partial class ToolVideoSnapshotBuilderWindow : HandyControl.Controls.Window
    {
        public ToolVideoSnapshotBuilderWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only movies are selected, so TV shows never pass through the poster logic below.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            eVideo.UserControl.Dialog.ShowCancelDialog((cancelToken, dialogUI) =>
            {
                Server.Db.MainDb.ForEach(Server.Db.MainDb.GetQueryable()
                .Where(i => i.VideoType == Data.Enum.Base.VideoDBType.Movie), video =>
                {
                    dialogUI.SetTitle("正在生成：" + video.Name);
                    try
                    {
                        // The video's Image is resolved for the poster mode first, and the file
                        // check below uses that result.
                        video.FetchVideoImage(Data.Enum.Base.VideoGetImagePathMode.Poster);
                        if (!System.IO.File.Exists(video.Image))
                        {
                            // The ffmpeg thumbnail task is blocked on with Result, so one video is
                            // handled at a time on the dialog's worker.
                            var image = MediaCenter.VideoCenter.TryGetVideoThumbnailByFFMpeg(video).Result;
                            {
                                //检查图片是否存在，这是成功生成的必要条件
                                if (System.IO.File.Exists(image) && !string.IsNullOrWhiteSpace(image))
                                {
                                    // A poster path is built from the video ID, so the saved image
                                    // can be found later by ID.
                                    var poster = Data.AppPathInfo.GetVideoItemImagePathByID(Data.Enum.Base.VideoGetImagePathMode.Poster, video.ID);
                                    //若截图不是海报路径，则保存为海报
                                    if (poster != image)
                                    {
                                        // The thumbnail is written to the poster path only when it
                                        // was produced somewhere else; if both paths are equal the
                                        // file is already in place.
                                        Tools.Helper.ImageHelper.SaveToSkia(image, poster, GlobalData.Config.IsZipCover);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }, 300, cancelToken);

                global::HandyControl.Controls.MessageBox.Info("操作已完成！");
            }, this);
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            eVideo.UserControl.Dialog.ShowCancelDialog((cancelToken, dialogUI) =>
            {
                Server.Db.MainDb.ForEach(Server.Db.MainDb.GetQueryable()
                .Where(i => i.VideoType == Data.Enum.Base.VideoDBType.TVShow), video =>
                {
                    try
                    {
                        // The stored show info is looked up by MainId; the line below builds it
                        // from the folder only when that lookup gives null.
                        var tvInfo = Server.Db.TvShowInfoDb.GetQueryable().First(i => i.MainId == video.ID);
                        tvInfo ??= MediaCenter.VideoCenter.GetTvShowInfo(video.Path, false, false);
                        if (tvInfo != null)
                        {
                            foreach (var season in tvInfo.Seasons)
                            {
                                foreach (var episode in season.Episodes)
                                {
                                    dialogUI.SetTitle("正在生成：" + episode.Title);
                                    // Episodes whose poster file already exists are skipped, so a
                                    // second run does only the remaining work.
                                    if (!System.IO.File.Exists(episode.Poster))
                                    {
                                        MediaCenter.VideoCenter.GetEpisodeThumbnail(episode, true);
                                    }
                                }
                            }

                            // The show info is saved once after all episodes are done, which
                            // stores any poster paths changed in the loop.
                            Server.Db.TvShowInfoDb.SaveTvShowInfo(tvInfo, video);
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }, 300, cancelToken);

                global::HandyControl.Controls.MessageBox.Info("操作已完成！");
            }, this);
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            eVideo.UserControl.Dialog.ShowCancelDialog((cancelToken, dialogUI) =>
            {
                // Only the paths of movies are projected, because the thumbnail helpers below need
                // nothing else.
                Server.Db.MainDb.GetQueryable()
                .Where(i => i.VideoType == Data.Enum.Base.VideoDBType.Movie)
                .Select(i => i.Path)
                .ForEach(path =>
                {
                    try
                    {
                        dialogUI.SetTitle("正在生成：" + System.IO.Path.GetFileNameWithoutExtension(path));
                        var folder = MediaCenter.VideoCenter.GetMovieThumbsFolderPath(path, true);
                        if (folder.IsNothing()) return;
                        var files = System.IO.Directory.GetFiles(folder, "*.jpg", System.IO.SearchOption.TopDirectoryOnly);
                        // A folder that already holds any top-level jpg counts as done, so that
                        // movie is skipped.
                        if (files?.Any() == true)
                            return;
                        // The cancel token is passed in, so a long ffmpeg run can stop partway
                        // through when the dialog is cancelled.
                        MediaCenter.VideoCenter.TryGetMovieThumbsByFFMpeg(path, cancelToken).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception ex)
                    {

                    }
                }, 300, cancelToken);

                global::HandyControl.Controls.MessageBox.Info("操作已完成！");
            }, this);
        }
    }
}
