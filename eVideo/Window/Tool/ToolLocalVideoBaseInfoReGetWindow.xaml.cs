/*
 * Re-reads local file information for library videos of the ticked types and saves it back through
 * the database helpers. The start handler builds a type filter, then runs MainDb.ForEach inside a
 * cancellable dialog. Each video goes to the movie or the TV-show reader, and the outcome is
 * counted. A reader returns false when its path gives no info; otherwise it refreshes the poster
 * and then saves.
 */
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using static eVideo.Server.Db;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Window
{
    /// <summary>
    /// 重新获取影视库中影视的本地文件信息（电影：文件与媒体信息；剧集：季与集）
    /// </summary>
    public partial class ToolLocalVideoBaseInfoReGetWindow : HandyControl.Controls.Window
    {
        public ToolLocalVideoBaseInfoReGetWindow()
        {
            InitializeComponent();
        }

        private void UIStartBtn_Click(object sender, RoutedEventArgs e)
        {
            bool isMovie = UIMovieChk.IsChecked == true;
            bool isTvShow = UITvShowChk.IsChecked == true;
            if (!isMovie && !isTvShow)
            {
                MessageBox.Info("请至少选择一种影视类型！");
                return;
            }

            // The token given to this callback stops work on each item and is also passed to
            // ForEach.
            eVideo.UserControl.Dialog.ShowCancelDialog((cancel, dialogUI) =>
            {
                // The counters use Interlocked because the item callback may run on several
                // threads; the final message reads them after ForEach returns.
                int success = 0, fail = 0;
                // isMovie and isTvShow are captured in the filter, so unticked types drop out;
                // with only TV show ticked, only TVShow rows are walked.
                var query = MainDb.GetQueryable()
                    .Where(i => (isMovie && i.VideoType == VideoDBType.Movie) || (isTvShow && i.VideoType == VideoDBType.TVShow));

                MainDb.ForEach(query, video =>
                {
                    // Items reached after cancelling are skipped without being counted, so success
                    // plus fail can be less than the number of matching videos.
                    if (cancel.IsCancellationRequested)
                    {
                        return;
                    }
                    dialogUI.SetTitle("正在获取：" + video.Name);
                    try
                    {
                        // Any type other than TVShow goes to the movie reader; the filter above
                        // lets only Movie and TVShow through.
                        bool result = video.VideoType == VideoDBType.TVShow ? ReGetTvShowInfo(video) : ReGetMovieInfo(video);
                        if (result)
                            Interlocked.Increment(ref success);
                        else
                            Interlocked.Increment(ref fail);
                    }
                    catch
                    {
                        // An exception counts as a failure instead of ending the whole run.
                        Interlocked.Increment(ref fail);
                    }
                }, 300, cancel);

                // The message says cancelled whenever the token was set, even if every item had
                // already been handled.
                string state = cancel.IsCancellationRequested ? "操作已取消" : "操作已完成";
                MessageBox.Info($"{state}！成功 {success} 个，失败（文件不存在或无法读取） {fail} 个。");
            }, this, "正在获取，请稍后！");
        }

        /// <summary>
        /// 重新获取电影的文件信息，按影视库的保存方式更新影视与媒体信息
        /// </summary>
        private static bool ReGetMovieInfo(Video video)
        {
            // A null result is the only failure signal; in that case the poster and the database
            // are left untouched.
            MovieInfo movieInfo = VideoCenter.GetMovieInfo(video.Path);
            if (movieInfo == null)
            {
                return false;
            }
            video.FetchVideoImage(VideoGetImagePathMode.Poster);
            MainDb.SaveVideoWithMovieInfo(video, movieInfo);
            return true;
        }

        /// <summary>
        /// 重新获取剧集目录的季与集，按影视库的保存方式更新影视与剧集信息
        /// </summary>
        private static bool ReGetTvShowInfo(Video video)
        {
            // Same steps as the movie reader, with the path read as a TV-show directory of seasons
            // and episodes.
            TvShowInfo tvShowInfo = VideoCenter.GetTvShowInfo(video.Path);
            if (tvShowInfo == null)
            {
                return false;
            }
            video.FetchVideoImage(VideoGetImagePathMode.Poster);
            MainDb.SaveVideoWithTvShowInfo(video, tvShowInfo);
            return true;
        }

        private void UICloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
