/*
 * Turns video files and folders into the app's media models and works with them: probing metadata
 * through FFProbe, building movie and TV-show/season/episode trees from the folder layout, taking
 * snapshot thumbnails through FFMpeg, finding cover art by fixed naming rules, and launching
 * playback in the configured player. Blu-ray `.bdmv` paths are redirected to the first `.m2ts`
 * file under the sibling `STREAM` folder before probing or capturing. File scans share two
 * extension filters, and video lists are sorted with `FileNameSysComparer`, so episode order and
 * indexes follow that comparer. Most helpers catch failures and return null, "" or false unless a
 * throw flag is passed.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Server.Models;
using eVideo.Server.Models.Json;
using eVideo.Tools.Comparer;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.ViewModel;
using FFMpegCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static eVideo.Tools.Helper.DialogHelper;
using static eVideo.Tools.Helper.ImageHelper;

namespace eVideo.MediaCenter
{
    /// <summary>
    /// 视频处理相关
    /// </summary>
    public static class VideoCenter
    {
        #region 属性初始化相关



        /// <summary>
        /// 获取影视文件基本量化数据
        /// <para>依赖于ffmpeg</para>
        /// </summary>
        /// <param name="filePath">影视文件路径///</param>
        /// <param name="isTherow">是否抛出异常</param>
        internal static MediaMeta GetMovieMetaData(string filePath, bool isTherow)
        {
            // The missing-file check throws only when isTherow is set; otherwise the probe still
            // runs, fails, and the catch below turns that into a null result.
            if (!File.Exists(filePath) && isTherow)
                throw new ArgumentException($"{filePath}文件不存在");

            try
            {
                // FFProbe.Analyse runs the external ffprobe tool synchronously, so this blocks the
                // caller until probing ends.
                return ConvertIMediaAnalysis(FFProbe.Analyse(filePath));
            }
            catch
            {
                if (isTherow)
                    throw;
            }
            // Reached only when probing failed and isTherow is false.
            return null;
        }

        /// <summary>
        /// 转换IMediaAnalysis为MediaMeta
        /// </summary>
        /// <param name="analysis"></param>
        /// <returns></returns>
        private static MediaMeta ConvertIMediaAnalysis(FFMpegCore.IMediaAnalysis analysis)
        {
            // Each property reads through `?.`, so a null analysis gives a MediaMeta with null
            // streams and a zero Duration rather than throwing.
            return new MediaMeta()
            {
                AudioStreams = analysis?.AudioStreams,
                Duration = analysis?.Duration ?? TimeSpan.FromSeconds(0),
                Format = analysis?.Format,
                PrimaryAudioStream = analysis?.PrimaryAudioStream,
                PrimarySubtitleStream = analysis?.PrimarySubtitleStream,
                PrimaryVideoStream = analysis?.PrimaryVideoStream,
                SubtitleStreams = analysis?.SubtitleStreams,
                VideoStreams = analysis?.VideoStreams,

            };
        }

        /// <summary>
        /// 获取影视文件信息 （局部本地目录）
        /// </summary>
        /// <param name="filePath">默认影视文件夹</param>
        /// <param name="isForce">是否抛出异常</param>
        /// <returns>影视信息</returns>
        internal static MovieInfo GetMovieInfo(string filePath, bool isForce = false)
        {
            // A missing file gives null, or an ArgumentException when isForce is set.
            if (!File.Exists(filePath))
            {
                if (isForce)
                    throw new ArgumentException($"{filePath}文件不存在");
                return null;
            }
            // A `.bdmv` path is replaced by the first `.m2ts` in its STREAM folder, so the size,
            // name and extension recorded below describe that stream file and not the playlist
            // file; with no stream file the result is null.
            if (filePath.EndsWith(".bdmv", StringComparison.OrdinalIgnoreCase))
            {
                if (!GetBdmvFirstM2tsFile(filePath, out filePath))
                    return null;
            }
            var info = new FileInfo(filePath);
            // FileLength is stored as the byte count in decimal text, for example "1048576".
            MovieInfo movieInfo = new MovieInfo()
            {
                FileLength = info.Length.ToString(),
                FilePath = Path.GetFullPath(filePath),
                FileName = Path.GetFileNameWithoutExtension(filePath),
                FileExtension = Path.GetExtension(filePath),
            };
            // Metadata is all-or-nothing: a probe failure discards the whole MovieInfo, and the
            // caller gets null or the rethrown exception when isForce is set.
            try
            {
                movieInfo.MetaData = ConvertIMediaAnalysis(FFProbe.Analyse(Path.GetFullPath(filePath)));
            }
            catch
            {
                movieInfo = null;
                if (isForce) throw;
            }
            return movieInfo;
        }

        /// <summary>
        /// 获取剧集目录信息
        /// </summary>
        /// <param name="fonderPath">默认的剧集目录</param>
        /// <param name="getEpsodeFormart">是否获取剧集视频媒体文件信息</param>
        /// <param name="isTherow">是否抛出异常</param>
        /// <returns>TV剧集信息</returns>
        /// <exception cref="Exception"></exception>
        internal static TvShowInfo GetTvShowInfo(string fonderPath, bool getEpsodeFormart = true, bool isTherow = false)
        {
            // Unlike the file methods, a missing folder throws a plain Exception when isTherow is
            // set.
            if (!Directory.Exists(fonderPath))
            {
                if (isTherow)
                    throw new Exception($"{fonderPath}目录不存在");
                return null;
            }
            var di = new DirectoryInfo(fonderPath);

            TvShowInfo showInfo = new TvShowInfo();

            showInfo.FolderPath = fonderPath;
            showInfo.Title = di.Name;
            // The "s" format gives a sortable ISO-style timestamp such as "2020-01-31T08:05:00".
            showInfo.FolderLastWriteTime = di.LastWriteTime.ToString("s");

            showInfo.Seasons = new ObservableCollection<Season>();

            //获取所有剧集文件夹
            var folderPaths = eVideo.Tools.Helper.IO.Directory.GetSubFolderList(fonderPath, SearchOption.TopDirectoryOnly);
            // One comparer instance orders both the season folders and the files within each
            // season.
            var fileNameComparer = new FileNameSysComparer();
            folderPaths.Sort(fileNameComparer);
            // The show folder itself is put first, ahead of the sorted subfolders, so video files
            // lying loose in the show folder form the first season, named after the show folder.
            folderPaths.Insert(0, showInfo.FolderPath);
            foreach (var seasonPath in folderPaths)
            {
                // Folders with no video files produce no Season at all, so a show folder holding
                // only subfolders yields only the subfolder seasons.
                if (Directory.Exists(seasonPath))
                {
                    // Only the top level of each folder is scanned; videos nested deeper are not
                    // part of this season.
                    var videoFileList = GetVideoFileAndImageList(seasonPath, SearchOption.TopDirectoryOnly, out var imgList);
                    videoFileList.Sort(fileNameComparer);
                    if (videoFileList != null && videoFileList.Any())
                    {
                        var seasonDirInfo = new DirectoryInfo(seasonPath);
                        var season = new Season();
                        season.SeasonName = seasonDirInfo.Name;

                        season.FolderLastWriteTime = seasonDirInfo.LastWriteTime.ToString("s");
                        season.FolderPath = seasonPath;
                        // The season poster is the first image whose path equals the folder name
                        // or ends with "poster.jpg" or "specials.jpg", case-insensitively; "" when
                        // none matches.
                        season.Poster = imgList.FirstOrDefault(i => i.Equals(seasonDirInfo.Name, StringComparison.OrdinalIgnoreCase) || i.EndsWith("poster.jpg", StringComparison.OrdinalIgnoreCase) || i.EndsWith("specials.jpg", StringComparison.OrdinalIgnoreCase)) ?? "";
                        season.Episodes = new ObservableCollection<Episode>();
                        // Episode indexes are 1-based and restart at 1 in every season, following
                        // the sorted file order.
                        int index = 0;
                        foreach (var filepath in videoFileList)
                        {
                            index++;
                            // Full probing of every episode happens only when both the global
                            // config switch and the getEpsodeFormart argument are true; otherwise
                            // only file-system fields are filled, which avoids one ffprobe run per
                            // file.
                            if (GlobalData.Config.IsGetEpisodeMovieInfo && getEpsodeFormart)
                                season.Episodes.Add(getEpisode(filepath, index, imgList!));
                            else
                                season.Episodes.Add(getBaseEpisode(filepath, index, imgList!));
                        }
                        showInfo.Seasons.Add(season);
                    }
                }
            }

            return showInfo;


            #region
            // Probes with throwing disabled, so a file ffprobe cannot read still yields an Episode
            // with empty format strings, zero size and null Duration.
            Episode getEpisode(string filePath, int index, List<string> imgList)
            {
                var metaData = GetMovieMetaData(filePath, false);
                // Codec names are upper-cased, for example "h264" becomes "H264".
                var ep = new Episode()
                {
                    Index = index,
                    AudioFormat = metaData?.PrimaryAudioStream?.CodecName?.ToUpper() ?? "",
                    VideoFormat = metaData?.PrimaryVideoStream?.CodecName?.ToUpper() ?? "",
                    SubtitleFormat = metaData?.PrimarySubtitleStream?.CodecName?.ToUpper() ?? "",
                    Height = metaData?.PrimaryVideoStream?.Height ?? 0,
                    Width = metaData?.PrimaryVideoStream?.Width ?? 0,
                    FileLength = new System.IO.FileInfo(filePath)?.Length ?? 0,
                    FilePath = filePath,
                    FileExtension = Path.GetExtension(filePath),
                    Title = Path.GetFileNameWithoutExtension(filePath),
                    Duration = metaData?.Duration,
                    Intro = metaData?.ToString(),
                    Poster = imgList.FirstOrDefault(i => Path.GetFileNameWithoutExtension(i).ToLower().Contains(Path.GetFileNameWithoutExtension(filePath).ToLower())) ?? "",
                };
                // The poster is the first image whose file name contains the video's file name,
                // ignoring case: "E01.mkv" matches "E01-thumb.jpg" and also "E010.jpg".
                return ep;
            }

            // Builds the same Episode without ffprobe: no codecs, size in pixels, duration or
            // intro.
            Episode getBaseEpisode(string filePath, int index, List<string> imgList)
            {
                return new Episode()
                {
                    Index = index,
                    FileLength = new System.IO.FileInfo(filePath)?.Length ?? 0,
                    FilePath = filePath,
                    FileExtension = Path.GetExtension(filePath),
                    Title = Path.GetFileNameWithoutExtension(filePath),
                    Poster = imgList.FirstOrDefault(i => Path.GetFileNameWithoutExtension(i).ToLower().Contains(Path.GetFileNameWithoutExtension(filePath).ToLower())) ?? "",
                };
            }
            #endregion
        }

        /// <summary>
        /// 获取剧集缩略图
        /// </summary>
        /// <param name="episode">剧集</param>
        /// <param name="ignoreImageExists">忽略存在图片的</param>
        internal static void GetEpisodeThumbnail(Episode episode, bool ignoreImageExists)
        {
            // Null episodes and episodes whose file is gone are skipped without error.
            if (episode == null || !System.IO.File.Exists(episode.FilePath))
                return;
            // With ignoreImageExists set, an episode whose current Poster file exists keeps it and
            // no snapshot is taken.
            if (ignoreImageExists && System.IO.File.Exists(episode.Poster ?? "")) return;

            // The PNG goes next to the video and is named after the episode Title, overwriting any
            // PNG of that name; with the Title from file name "E01.mkv" it becomes "E01.png" in
            // the same folder.
            string pngpath = System.IO.Path.GetDirectoryName(episode.FilePath) + "\\" + episode.Title + ".png";


            // The capture is scaled to 233×156 pixels; relative paths are made absolute first.
            FFMpeg.Snapshot(Path.IsPathRooted(episode.FilePath) ? episode.FilePath : Path.GetFullPath(episode.FilePath), pngpath, new System.Drawing.Size(233, 156));
            // Poster is only replaced when the file actually exists after the snapshot call.
            if (File.Exists(pngpath))
                episode.Poster = pngpath;

        }

        /// <summary>
        /// 获取季缩略图
        /// </summary>
        /// <param name="season"></param>
        /// <param name="ignoreImageExists">忽略存在图片的</param>
        internal static void GetSeasonThumbnail(Season season, bool ignoreImageExists, CancellationTokenSource cancellationToken = null)
        {
            // Cancellation is checked before each episode, so a snapshot already in progress
            // always finishes before the loop stops.
            foreach (var episode in season.Episodes)
            {
                if (cancellationToken?.IsCancellationRequested == true)
                    return;
                GetEpisodeThumbnail(episode, ignoreImageExists);
            }
        }

        /// <summary>
        /// 获取TV大目录缩略图
        /// </summary>
        /// <param name="tvShowInfo"></param>
        /// <param name="ignoreImageExists">忽略存在图片的</param>
        internal static void GetTvShowThumbnail(TvShowInfo tvShowInfo, bool ignoreImageExists, CancellationTokenSource cancellationToken = null)
        {
            // The same token is passed down, so a cancel request stops both this season loop and
            // the episode loop inside the current season.
            foreach (var season in tvShowInfo.Seasons)
            {
                if (cancellationToken?.IsCancellationRequested == true)
                    return;
                GetSeasonThumbnail(season, ignoreImageExists,cancellationToken);
            }
        }

        //3.3.37 将蓝光自带引擎解码改为静帧截取M2ts视频获取效率更快
        internal static bool GetBdmvFirstM2tsFile(string bdmvPath, out string m2tsFilePath)
        {
            // Starts empty so that any failure, including a missing STREAM folder, ends in a false
            // return.
            m2tsFilePath = "";
            try
            {
                // Looks only in the STREAM folder beside the `.bdmv` file, for example
                // `X\BDMV\index.bdmv` gives `X\BDMV\STREAM\`, and takes the first `.m2ts` in the
                // order Directory.GetFiles returns.
                var list = Directory.GetFiles(Path.GetDirectoryName(bdmvPath) + "\\STREAM\\", "*.m2ts", SearchOption.TopDirectoryOnly);
                m2tsFilePath = list.FirstOrDefault() ?? "";
            }
            catch
            {

            }
            // True only when a stream file path was found.
            return !string.IsNullOrEmpty(m2tsFilePath);
        }
        #endregion

        #region 播放器相关


        

        /// <summary>
        /// 播放器播放
        /// </summary>
        /// <param name="filePath">播放文件</param>
        public static void PlayerUseDefaultApp(string filePath, bool isThrow = true)
        {
            try
            {
                // Relative paths are resolved against the process's current directory before the
                // existence check.
                filePath = Path.IsPathRooted(filePath) ? filePath : Path.GetFullPath(filePath);

                //暂停白噪音播放
                if (ViewModelLocator.Instance.PageMusicPlayer.MediaElement.IsPlaying)
                    ViewModelLocator.Instance.PageMusicPlayer.MediaElement.Pause().GetAwaiter().GetResult();

                // The paused music player is not resumed here.
                if (File.Exists(filePath))
                {
                    // The custom player is used only when it is chosen and its executable exists;
                    // if it is chosen but missing, neither of the first two branches runs and the
                    // file opens with the system's default handler below.
                    if (GlobalData.Config.PlayerDefault == ConfigUserPlayer.Diy && File.Exists(GlobalData.Config.PlayerFile))
                    {
                        // The path is wrapped in double quotes so paths with spaces arrive as one
                        // argument.
                        ProcessStartHelper.Run(GlobalData.Config.PlayerFile, "\"" + filePath + "\"");
                    }
                    else if (GlobalData.Config.PlayerDefault == ConfigUserPlayer.Inside)
                    {
                        // The built-in player opens in a new window that is shown and brought to
                        // the front; the call returns without waiting for playback.
                        var pw = new ePlayer.PlayerWindow(filePath);
                        pw.Show();
                        pw.Activate();
                    }
                    else
                    {
                        ProcessStartHelper.Run("\"" + filePath + "\"");
                    }
                }
                else
                {
                    // A path that fails the existence check but is longer than 256 characters is
                    // still handed to the shell; shorter ones show an error box.
                    if (filePath.Length > 256)
                    {
                        ProcessStartHelper.Run("\"" + filePath + "\"");
                    }
                    else
                    {
                        HandyControl.Controls.MessageBox.Error("视频文件不存在或已删除！", "播放失败");
                    }
                }
                 
            }
            catch (Exception e)
            {
                // isThrow decides only whether the exception text is shown in an error box; the
                // exception is never rethrown.
                if(isThrow)
                    HandyControl.Controls.MessageBox.Error(e.ToString());
            }



        }

        /// <summary>
        /// 播放器播放（播放列表文件）
        /// </summary>
        /// <param name="dplFilePath"></param>
        public static void PlayerVideoByPotPlayerList(string dplFilePath)
        {
            // Playlist playback requires the configured external player executable, whichever
            // player mode is selected.
            if (!File.Exists(GlobalData.Config.PlayerFile))
            {
                HandyControl.Controls.MessageBox.Error("播放网络视频需在设置界面设置支持的本地播放器！", "未指定播放器");
                return;
            }
            ProcessStartHelper.Run(GlobalData.Config.PlayerFile, "\"" + dplFilePath + "\"");
        }


        #region 视频文件操作
        /// <summary>
        /// 分割字符串
        /// </summary>
        /// <param name="str"></param>
        /// <param name="split"></param>
        /// <returns></returns>
        public static List<string> GetSplitStringFilterRepeatList(string str, char split = '/')
        {
            // Returns an empty list, never null, for empty input.
            List<string> list = new();
            if (str.IsNothing()) return list;
            // Empty pieces between consecutive separators are dropped during the split.
            var strs = str.Split(new[] { split }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < strs.Length; i++)
            {
                var item = strs[i];
                if (item.IsNothing()) continue;
                if ((item.Trim() == split.ToString())) continue;
                // Duplicates are found by exact, case-sensitive comparison of the trimmed text,
                // keeping the first occurrence: "a / b/a" gives ["a", "b"].
                if (list.Any(i => i.Equals(item.Trim()))) continue;
                list.Add(item.Trim());
            }
            return list;
        }











        /// <summary>
        /// 获取文件夹下影视文件列表
        /// </summary>
        /// <param name="folderPath">文件夹</param>
        /// <param name="searchOption">搜索选项，是否包含子文件夹</param>
        /// <returns>影视文件列表</returns>
        internal static List<string> GetVideoFileList(string folderPath, SearchOption searchOption)
        {
            // Never returns null; a missing folder or a failed scan (for example access denied)
            // gives an empty or partial list because the exception is swallowed.
            List<string> list = new List<string>();
            if (Directory.Exists(folderPath))
            {
                try
                {
                    // With SearchOption.AllDirectories the whole subtree is read, and any
                    // exception in it abandons the scan.
                    string[] paths = Directory.GetFiles(folderPath, "*.*", searchOption);
                    if (paths != null)
                    {
                        foreach (string item in paths)
                        {
                            if (IsVideo(item))
                                list.Add(item);
                        }
                    }
                    if (list.Count > 0)
                    {
                        IComparer<string> comparer = new FileNameSysComparer();
                        list.Sort(comparer);
                    }
                }
                catch
                {

                }
            }
            return list;
        }

        /// <summary>
        /// 获取文件夹下影视文件和图片列表
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="searchOption"></param>
        /// <returns></returns>
        internal static List<string> GetVideoFileAndImageList(string folderPath, SearchOption searchOption, out List<string> imageList)
        {
            // Both lists are created before the folder check, so callers always get non-null lists
            // even when the folder is missing or the scan throws.
            List<string> videoList = new List<string>();
            imageList = new List<string>();
            if (Directory.Exists(folderPath))
            {
                try
                {
                    string[] paths = Directory.GetFiles(folderPath, "*.*", searchOption);
                    if (paths != null)
                    {
                        // A file is tested for both kinds; an extension listed in both sets would
                        // land in both lists.
                        foreach (string item in paths)
                        {
                            if (IsVideo(item))
                                videoList.Add(item);
                            if (IsImage(item))
                                imageList.Add(item);
                        }
                    }
                    // Only the video list is sorted; images stay in Directory.GetFiles order,
                    // which decides which match FirstOrDefault picks in the callers.
                    if (videoList.Count > 0)
                    {
                        IComparer<string> comparer = new FileNameSysComparer();
                        videoList.Sort(comparer);
                    }
                }
                catch
                {

                }
            }
            return videoList;
        }


        /// <summary>
        /// Matches by extension only: "Movie.MKV" becomes "mkv" and is compared exactly with the
        /// entries of GlobalConstValue.VideoExtend.
        /// </summary>
        private static bool IsVideo(string filePath)
        {
            if (filePath.IsNothing()) return false;           
            var exn = Path.GetExtension(filePath).ToLower();
            return GlobalConstValue.VideoExtend.Where(i => i.Equals(exn.Replace(".", ""))).Any();
        }

        /// <summary>
        /// Same extension test as IsVideo, against GlobalConstValue.ImageExtend.
        /// </summary>
        private static bool IsImage(string filePath)
        {
            if (filePath.IsNothing()) return false;
            var exn = Path.GetExtension(filePath).ToLower();
            return GlobalConstValue.ImageExtend.Where(i => i.Equals(exn.Replace(".", ""))).Any();
        }


        /// <summary>
        /// 选择影视文件弹窗
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>是否存在文件</returns>
        internal static bool OpenSelectVideoFileDialog(out string path)
        {

            // The dialog filter is built from the same video extension set that IsVideo checks.
            return ShowOpenFileDialog(out path, GlobalConstValue.VideoExtend, "选择文件", "");
        }


        /// <summary>
        /// 弹出警告框需要输入url获取图片
        /// </summary>
        /// <returns>保存的路径</returns>
        public static async Task<string> ShowGetImageByInputBoxUrlDialog(FrameworkElement dialogParent)
        {
            // Returns the downloaded image path, or "" when the dialog is cancelled, the text is
            // not a URL or the download fails; the last two also show an error box.
            var input = await UserControl.Dialog.ShowInputTextDialogAsync(false, dialogParent, "URL");
            if (input.IsSave)
            {
                string url = input.ResultContent;
                if (!HandyControl.Tools.RegexJudgment.IsUrl(url))
                {
                    HandyControl.Controls.MessageBox.Error($"不是正确的网址： {url} ");
                }
                else if (!TryDownLoadImage(url, out var path))
                {
                    HandyControl.Controls.MessageBox.Error($"获取图片地址： {url} 失败");
                }
                else
                {
                    return path;
                }
            }
            return "";
        }



        /// <summary>
        /// 精细筛选文件夹内的图片
        /// </summary>
        /// <param name="pathName"></param>
        /// <param name="isFolder">路径名是否为文件夹</param>
        /// <param name="ruleType">规则类型</param>
        /// <returns>匹配的一个缩略图</returns>
        internal static string GetTMMVideoImage(string pathName, bool isFolder, TMMImageRuleType ruleType)
        {
            // Candidate base names come in priority order, and the first existing file wins.
            if (pathName.IsNothing()) return "";

            var names = GetTMMVideoThumbnailBaseNameList(pathName, isFolder, ruleType);
            // For a file path the images are looked up in its containing folder, for a folder path
            // in the folder itself.
            var dicPath = Path.GetFullPath(isFolder ? pathName : Path.GetDirectoryName(pathName));



            // Logo rules are the only ones that look for `.png`; every other rule looks for
            // `.jpg`.
            if (ruleType == TMMImageRuleType.Logo)
            {
                foreach (var name in names)
                {
                    // Example for MoviePoster and file `D:\m\Film.mkv`: checks `D:\m\Film.jpg`,
                    // then `D:\m\poster.jpg`, `D:\m\Film-poster.jpg` and so on.
                    var nameWithoutExtName = Path.Combine((dicPath), name ?? "");
                    if (File.Exists(nameWithoutExtName + ".png"))
                        return nameWithoutExtName + ".png";
                }
            }
            else
            {
                foreach (var name in names)
                {
                    var nameWithoutExtName = Path.Combine((dicPath), name ?? "");
                    if (File.Exists(nameWithoutExtName + ".jpg"))
                        return nameWithoutExtName + ".jpg";
                }

                //季度封面
                if (ruleType == TMMImageRuleType.SeasonPoster)
                {
                    // Season posters may also sit in the parent show folder, for example
                    // `season01-poster.jpg` beside the season folders, so the same names are
                    // retried one level up after the season folder itself.
                    var parentDic = System.IO.Path.GetDirectoryName(dicPath);
                    foreach (var name in names)
                    {
                        var nameWithoutExtName = Path.Combine((parentDic), name ?? "");
                        if (File.Exists(nameWithoutExtName + ".jpg"))
                            return nameWithoutExtName + ".jpg";
                    }
                }
            }
            return "";


        }

        [Obsolete("GetTMMVideoImage")]
        internal static string GetTMMVideoThumbnail(string pathName, List<string> imageFilePathList, bool isFolder, TMMImageRuleType ruleType)
        {
            // Unlike GetTMMVideoImage this searches a list the caller already has and does no file
            // checks.
            if (imageFilePathList == null || imageFilePathList.Count == 0) return "";

            var names = GetTMMVideoThumbnailBaseNameList(pathName, isFolder, ruleType);
            foreach (var item in names)
            {
                // A substring test on the lowered path, so name "poster" also matches
                // "moviesetposter.jpg"; the first hit in list order is returned.
                var result = imageFilePathList.Where(i => i.ToLower().Contains(item.ToLower() + ".jpg") || i.ToLower().Contains(item.ToLower() + ".png"))
                  .FirstOrDefault();
                if (!result.IsNothing())
                    return result;
            }

            return "";

        }

        private static List<string> GetTMMVideoThumbnailBaseNameList(string pathName, bool isFolder, TMMImageRuleType ruleType)
        {
            var movieName = "";
            List<string> names = new List<string>();
            try
            {
                // For a folder the name is its last segment; for a file it is the name without
                // extension.
                movieName = isFolder ? new DirectoryInfo(pathName).Name : Path.GetFileNameWithoutExtension(pathName);
            }
            catch
            {
                // If the name cannot be read the list stays empty and the callers find no image.
                return names; //目录不存在直接跳出
            }
            //HMTM命名规则 https://kodi.wiki/view/HOW-TO:Create_metadata_for_video
            switch (ruleType)
            {
                case TMMImageRuleType.MoviePoster:
                    //电影海报 按照顺序 影片同名 > poster > folder
                    names = new List<string>() { movieName ?? "", "poster", movieName + "-poster", "moive", "folder", "cover", "keyart", movieName + "-keyart" };
                    break;
                case TMMImageRuleType.MovieThumbnail:
                case TMMImageRuleType.TVShowThumbnail:
                    //将电影缩略图按照顺序 影片同名 > thumb > fanart > landscape
                    names = new List<string>() { movieName + "-thumb", "thumb", "fanart", movieName + "-fanart", movieName + ".fanart", movieName + "-landscape", "landscape" };
                    break;
                case TMMImageRuleType.TVShowPoster:
                    names = new List<string>() { movieName ?? "", "poster", "folder" };
                    break;
                case TMMImageRuleType.TVShowEpisodeThumbnail:
                    names = new List<string>() { movieName ?? "", movieName + "-thumb" };
                    break;
                case TMMImageRuleType.Logo:
                    names = new List<string>() { "logo", movieName + "-logo", "movieset-clearlogo", "clearlogo", movieName + "-clearlogo", "movieset-logo" };
                    break;
                case TMMImageRuleType.Fanart:
                    names = new List<string>() { "fanart", movieName + "-fanart", movieName + ".fanart", "movieset-fanart" };
                    break;
                case TMMImageRuleType.Banner:
                    names = new List<string>() { "banner", movieName + "-banner", movieName + ".banner", "movieset-banner" };
                    break;
                case TMMImageRuleType.SeasonPoster:
                    // Example for folder "Season 1": the digits "1" yield "Season 1", "Season
                    // 1-poster", "season01-poster", "season01", "season1-poster", "season1".
                    names = new List<string>() { movieName, movieName + "-poster" };
                    bool bis = false;
                    // Folder names containing "specials" in any case, or "特别" or "番外", also try
                    // the season-specials names and the numbered "-specials" names.
                    if (movieName.Contains("specials", StringComparison.OrdinalIgnoreCase) || movieName.Contains("特别") || movieName.Contains("番外"))
                    {
                        bis = true;
                        names.Add("season-specials");
                        names.Add("season-specials-poster");
                    }
                    // Only the first run of digits counts: "S2 Part 10" gives "2".
                    var mth = Regex.Match(movieName, @"\d+", RegexOptions.IgnoreCase);
                    if (mth.Success)
                    {
                        // A single digit is also tried zero-padded to two places, and the padded
                        // form comes first; "10" is only tried as "season10".
                        if (mth.Value.Length < 2)
                        {
                            if (bis)
                                names.Add("season" + mth.Value.PadLeft(2, '0') + "-specials");
                            names.Add("season" + mth.Value.PadLeft(2, '0') + "-poster");
                            names.Add("season" + mth.Value.PadLeft(2, '0'));
                        }
                        if (bis)
                            names.Add("season" + mth.Value + "-specials");
                        names.Add("season" + mth.Value + "-poster");
                        names.Add("season" + mth.Value);
                    }
                    break;

            }

            // Distinct keeps first occurrences and their order; rule types without a case above
            // give an empty list.
            return names.Distinct().ToList();

        }







        /// <summary>
        /// 尝试很慢
        /// </summary>
        /// <param name="CurrentVideo"></param>
        /// <param name="captureTime"></param>
        /// <returns></returns>
        internal static async Task<string> TryGetVideoThumbnailByFFMpeg(Video CurrentVideo, TimeSpan? captureTime = null)
        {
            // Only movies and single videos whose file exists are captured; any other type yields
            // "".
            if (!File.Exists(CurrentVideo.Path) || CurrentVideo.VideoType is not (VideoDBType.Movie or VideoDBType.SingleVideo))
                return "";
            return await TryGetVideoThumbnailByFFMpeg(CurrentVideo.Path, captureTime);
        }

        internal static async Task<string> TryGetVideoThumbnailByFFMpeg( string videoPath, TimeSpan? captureTime = null)
        {
            if (!File.Exists(videoPath))
                return "";
            try
            {
                // The snapshot goes to a new temporary PNG path rather than next to the video.
                var pngpath = AppPathInfo.GetTempCustomExtFilePath("png");
                string fullPath = Path.IsPathRooted(videoPath) ? videoPath : Path.GetFullPath(videoPath);
                // Blu-ray index files are swapped for their first stream file, since the capture
                // needs an actual video stream.
                if (fullPath.EndsWith(".bdmv", StringComparison.OrdinalIgnoreCase))
                {
                    if (!GetBdmvFirstM2tsFile(fullPath, out fullPath))
                        return "";
                }
                // ConfigureAwait(false) lets the remainder continue off the caller's context, so
                // callers on the UI thread should not assume they are still on it after the await.
                await FFMpeg.SnapshotAsync(fullPath, pngpath).ConfigureAwait(false);//特殊处理
                // Any failure, including a thrown exception, ends in "".
                if (File.Exists(pngpath))
                    return pngpath;
            }
            catch
            {

            }
            return "";
        }

        internal static string GetMovieThumbsFolderPath(string videoPath, bool isCreate)
        {
            if (!File.Exists(videoPath))
                return "";
            try
            {
                var name = Path.GetFileNameWithoutExtension(videoPath);
                // The folder sits beside the video and is named "<video name>-thumbs", for example
                // `D:\m\Film.mkv` gives `D:\m\Film-thumbs`.
                var folderPath = $"{Path.GetDirectoryName(videoPath)}\\{name}-thumbs";
                if (isCreate)
                    Directory.CreateDirectory(folderPath);
                // Returns "" when the folder does not exist, so with isCreate false this is also
                // an existence test.
                return Directory.Exists(folderPath) ? folderPath : "";
            }
            catch
            {

            }
            return "";
        }

        /// <summary>
        /// 尝试更新
        /// </summary>
        /// <param name="videoPath"></param>
        /// <param name="cancellationTokenSource"></param>
        /// <returns></returns>
        internal static async Task<bool> TryGetMovieThumbsByFFMpeg(string videoPath, CancellationTokenSource cancellationTokenSource = null)
        {
            try
            {
                //检查视频
                var mf = FFProbe.Analyse(videoPath);
                // Videos under 60 seconds get no thumbnail strip and return false.
                if (mf.Duration.TotalSeconds < 60)
                {
                    return false;
                }
                else
                {

                    var folder = GetMovieThumbsFolderPath(videoPath, true);
                    if (folder.IsNothing())
                        return false;
                    // Frames are taken at evenly spaced times: a 600-second video gives a step of
                    // 12, so captures at 12, 24, … 600 seconds.
                    double step = Math.Round(mf.Duration.TotalSeconds / 50);
                    double second = step;
                    for (int i = 0; i < 50; i++)
                    {
                        // Each frame is a separate ffmpeg run that seeks to the time, writes one
                        // frame scaled to 320×180 and overwrites thumb-01.jpg … thumb-50.jpg in
                        // the thumbs folder.
                        var processor = FFMpegCore.FFMpegArguments
                        .FromFileInput(videoPath, false, option => option.Seek(TimeSpan.FromSeconds(second)))
                        .OutputToFile(folder + "\\thumb-" + (i + 1).ToString().PadLeft(2, '0') + ".jpg", true, option => option.WithCustomArgument("-frames:v 1").Resize(320, 180));
                        // Cancelling the token makes the running ffmpeg call throw; the catch
                        // below turns that into false, leaving the frames already written in
                        // place.
                        if (cancellationTokenSource != null)
                            processor.CancellableThrough(cancellationTokenSource.Token);
                        await processor.ProcessAsynchronously();
                        second += step;
                    }

                    // True means all 50 frames were processed.
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }

        #endregion
        #endregion
    }
}
