/*
 * Moves video metadata between Video records and NFO sidecar files. Import finds an NFO next to
 * the media, parses it with a movie or TV-show parser chosen by IsCollection, and copies its
 * fields onto the Video. It also translates genre, language and region values, may add a missing
 * Series row, and can build a MovieInfo from the NFO's stream details. Export runs the other way:
 * it writes a movie or TV-show NFO from the Video and its stored media info, then copies the
 * cached poster, background and logo images beside the media under standard names.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.NfoLib;
using eVideo.NfoLib.Models;
using eVideo.NfoLib.Models.Abstract;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Server.Models.Json;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.Window;
using FFMpegCore;
using HandyControl.Controls;
using System.Collections.ObjectModel;
using System.IO;
using VideoStream = FFMpegCore.VideoStream;

namespace eVideo.MediaCenter {
    public class VideoNfoCenter {
        /// <summary>
        /// 获取视频NFO文件路径并解析到视频数据
        /// <para>
        /// 成功更新数据将返回true,否则false
        /// </para>
        /// </summary>
        /// <param name="video"></param>
        public static bool GetNFOInfoWithSetVideo(Video video, bool isAsk = false) {
            // Passes isGetMovieInfo as false, so only the Video is updated and the media-info
            // output is discarded. An empty path from the lookup makes the call return false.
            string nfoPath = GetNFOFilePath(video);
            return TryConvertNFOToSetVideo(video, nfoPath, isAsk, false, out MovieInfo? _);
        }

        /// <summary>
        /// 获取NFO文件路径
        /// </summary>
        /// <param name="video"></param>
        public static string GetNFOFilePath(Video video) {
            // Stays empty when nothing is found or when VideoType is neither Movie nor TVShow.
            string NFOPath = "";
            //****读取NFO数据集影片
            if (video.VideoType == VideoDBType.Movie) {
                //电影（当前路径：影片路径+文件夹名）
                string folderPath = Path.GetDirectoryName(video.Path)!;
                string fileNameNoExt = Path.GetFileNameWithoutExtension(video.Path);//当前影片文件名（不含扩展名）
                // A forward slash is joined onto the directory; Windows path APIs accept mixed
                // separators.
                string path = folderPath + "/movie.nfo";
                NFOPath = File.Exists(path) ? path : "";
                //防止第一次没有添加到NFO
                if (NFOPath.IsNothing()) {
                    path = folderPath + "/" + fileNameNoExt + ".nfo";
                    NFOPath = File.Exists(path) ? path : FindFolderFirstNfoFile(folderPath);
                }
            } else if (video.VideoType == VideoDBType.TVShow) {
                //电视剧（当前路径：影片路径）
                string path;
                // For a TV show, video.Path is the show folder itself, so tvshow.nfo is looked for
                // inside it before any other .nfo.
                path = video.Path + "/tvshow.nfo";
                NFOPath = File.Exists(path) ? path : FindFolderFirstNfoFile(video.Path);
            }

            return NFOPath;
        }
        /// <summary>
        /// 查找文件夹内的第一个nfo文件
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        private static string FindFolderFirstNfoFile(string folderPath) {
            // Any exception, such as a missing folder or denied access, gives an empty string.
            // When there are several NFO files, the first one GetFiles returns is used, and that
            // order is not guaranteed to be sorted.
            try {
                DirectoryInfo folder = new(folderPath);
                var nfos = folder.GetFiles("*.nfo");
                if (nfos.Length > 0) {
                    return nfos[0].FullName;
                }
            } catch {
            }
            return "";
        }
        /// <summary>
        /// 尝试把NFO转换为视频集数据
        /// <para>失败则返回FALSE</para>
        /// </summary>
        /// <param name="video"></param>
        /// <param name="NFOPath"></param>
        /// <param name="isAsk"></param>
        public static bool TryConvertNFOToSetVideo(Video video, string NFOPath, bool isAsk, bool isGetMovieInfo, out MovieInfo? movieInfo) {
            // Cleared up front, so every false return and every path that skips media info leaves
            // it null.
            movieInfo = null;
            if (File.Exists(NFOPath)) {//NFO文件存在
                // With isAsk set, the user must confirm; declining returns false and leaves the
                // Video untouched.
                if (!isAsk || MessageBox.Ask("发现NFO信息文件，是否导入？", "导入NFO") == System.Windows.MessageBoxResult.OK) {
                    //创建NFO解析对象
                    BaseNfoItem nfo = !video.IsCollection ? new MovieNfo() : new TvShowNfo();
                    //解析路径
                    if (nfo.ParseNfo(NFOPath)) {//解析成功
                        //设置到影片
                        if (nfo != null) {
                            // Reached only after a successful parse, which overwrites every field
                            // below, including replacing each list with the NFO's contents. A
                            // failed parse returns false with no changes.
                            video.IsFromNFO = true;
                            video.Name = nfo.Title;
                            video.SubNames = nfo.OriginalTitle.StringSplitMultiCollection();
                            // The Video keeps the year as text; an NFO without a year gives "0".
                            video.Year = nfo.Year.ToString();
                            video.GroupName = nfo.SeriesName;
                            video.Actors = new ObservableCollection<string>(nfo.Actors);
                            video.Regions = new ObservableCollection<string>(nfo.Countrys);
                            video.Directors = new ObservableCollection<string>(nfo.Directors);
                            video.Genres = new ObservableCollection<string>(nfo.Genres);
                            video.Languages = new ObservableCollection<string>(nfo.Languages);
                            // Writers is filled from the NFO's Producers list, and
                            // SetVideoNfoItemValue writes Writers back to Producers, so a round
                            // trip keeps the list.
                            video.Writers = new ObservableCollection<string>(nfo.Producers);
                            video.Text = nfo.Plot;
                            video.Rating = nfo.Rating;
                            try {
                                // RunTime is treated as minutes and formatted by the UI time
                                // converter. If conversion throws, the previous Timer value is
                                // kept.
                                video.Timer = new Resources.Styles.Convert.ConvertTimeSpanToMinString().Convert(TimeSpan.FromMinutes(nfo.RunTime), null, null, null)!.ToString();
                            } catch (Exception) {
                            }
                            video.IMDB = nfo.ImdbId;
                            video.TMDB = nfo.TmdbId;
                            video.DouBan = nfo.DouBanId;
                            // The NFO's MPAA text is mapped to the A–E grade scale, and
                            // SetVideoNfoItemValue performs the reverse mapping on export.
                            video.ABCDE = ConvertHelper.ConvertVideoGradeToABCDE(nfo.Mpaa);
                            //如果信息组个存在，设置信息组的简介为当前视频简介
                            ScraperWindow.TranslateGenres(video.Genres);
                            ScraperWindow.TranslateLanguages(video.Languages);
                            ScraperWindow.TranslateRegions(video.Regions);
                            if (!video.GroupName.IsNothing()) {
                                //尝试添加信息组
                                if (!MainDb.ORM.Queryable<Series>().Any(i => i.Name == video.GroupName)) {
                                    MainDb.ORM.Insertable(new Series() {
                                        Name = video.GroupName,
                                        Intro = nfo.SeriesOverview,
                                        Include = video.GroupName,
                                        IsPrivate = video.IsPrivate,
                                    }).ExecuteCommand();
                                }
                            }
                            //当是影片的时候，读取视频媒体信息
                            if (isGetMovieInfo && video.VideoType == VideoDBType.Movie) {
                                try {
                                    System.IO.FileInfo fileInfo = new(video.Path);
                                    movieInfo = new() {
                                        FileLength = fileInfo.Length.ToString(),
                                        FilePath = Path.GetFullPath(video.Path),
                                        FileName = Path.GetFileNameWithoutExtension(video.Path),
                                        FileExtension = Path.GetExtension(video.Path),
                                        MetaData = GetMetaData(nfo as MovieNfo),
                                    };
                                } catch {
                                    movieInfo = null;
                                }
                            }

                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 导出NFO及图片
        /// </summary>
        /// <param name="video"></param>
        /// <param name="isOverwrite"></param>
        /// <returns>成功返回true,失败返回false</returns>
        /// <exception cref="ArgumentNullException"></exception>
        internal static bool ExportNfoWithImages(Video video,
                                                 bool isExNfo, bool isNfoUseTitleName,
                                                 bool isExPoster, bool isPosterUseTitleName,
                                                 bool isExThumb, bool isThumbUseTitleName,
                                                 bool isExLogo, bool isLogoUseTitleName,
                                                 bool isOverwrite) {
            if (video is null) {
                // Nothing requested returns false before touching the disk. Otherwise true means
                // only that the media location exists, since every write failure below is
                // swallowed.
                throw new ArgumentNullException(nameof(video));
            }
            //如果不存在，就不导出了
            if (!isExNfo && !isExPoster && !isExThumb && !isExLogo) {
                return false;
            }
            //当前导出的影片文件夹路径
            string folderPath = "";
            //当前要导出的文件名不含扩展名
            string titleName = video.IsCollection ? new DirectoryInfo(video.Path).Name : Path.GetFileNameWithoutExtension(video.Path);
            //导出的NFO名称
            string nfoName = isNfoUseTitleName ? titleName + ".nfo" : video.IsCollection ? "tvshow.nfo" : "movie.nfo";

            //文件导出测试
            switch (video.VideoType) {
                // A missing media file or folder returns false. Other VideoType values fall
                // through with folderPath still empty, so the names below are combined with an
                // empty folder.
                case VideoDBType.Movie:
                    if (!File.Exists(video.Path)) return false;
                    folderPath = Path.GetDirectoryName(video.Path)!;
                    break;
                case VideoDBType.TVShow:
                    if (!Directory.Exists(video.Path)) return false;
                    folderPath = video.Path;
                    break;
            }
            //NFO
            if (isExNfo) {
                string nfoPath = Path.Combine(folderPath, nfoName);
                try {
                    // An existing NFO is kept unless isOverwrite is set. Errors while building or
                    // saving are swallowed so the image export still runs.
                    if (isOverwrite || !File.Exists(nfoPath)) {
                        if (!video.IsCollection) {
                            ConvertVideoToMovieNFO(video).SaveNfo(nfoPath);
                        } else {
                            ConvertVideoToTvShowNFO(video).SaveNfo(nfoPath);
                        }
                    }
                } catch {
                }
            }
            //导出图片
            try {
                //*封面
                if (isExPoster) {
                    // The cached .emp file is copied byte for byte under a .jpg or .png name, with
                    // no re-encoding.
                    string imagePath = AppPathInfo.GetVideoItemImagePathByID(VideoGetImagePathMode.Poster, video.ID);
                    if (File.Exists(imagePath)) {
                        string posterName = isPosterUseTitleName ? titleName + "-poster.jpg" : "poster.jpg";
                        string posterPath = Path.Combine(folderPath, posterName);
                        // The existence check means File.Copy only overwrites when isOverwrite is
                        // set. All three images share one try block, so a failed copy skips the
                        // images after it.
                        if (isOverwrite || !File.Exists(posterPath)) File.Copy(imagePath, posterPath, isOverwrite);
                    }
                }
                //*背景
                if (isExThumb) {
                    string imagePath = AppPathInfo.GetVideoItemImagePathByID(VideoGetImagePathMode.Background, video.ID);
                    if (File.Exists(imagePath)) {
                        string posterName = isThumbUseTitleName ? titleName + "-thumb.jpg" : "thumb.jpg";
                        string posterPath = Path.Combine(folderPath, posterName);
                        if (isOverwrite || !File.Exists(posterPath)) File.Copy(imagePath, posterPath, isOverwrite);
                    }
                }
                //*Logo
                if (isExLogo) {
                    string imagePath = AppPathInfo.GetVideoItemImagePathByID(VideoGetImagePathMode.Logo, video.ID);
                    if (File.Exists(imagePath)) {
                        string posterName = isLogoUseTitleName ? titleName + "-logo.png" : "logo.png";
                        string posterPath = Path.Combine(folderPath, posterName);
                        if (isOverwrite || !File.Exists(posterPath)) File.Copy(imagePath, posterPath, isOverwrite);
                    }
                }
            } catch {
            }
            //返回
            return true;
        }

        public static MediaMeta? GetMetaData(MovieNfo ? nfo) {
            // A zero video height is taken to mean the NFO held no stream details, so null is
            // returned instead of an empty MediaMeta.
            if (nfo.FileInfo.VideoHeight == 0) {
                return null;
            }
            MediaMeta metaData = new MediaMeta();
            // The duration comes from whole seconds in the NFO and is also assigned to the video
            // stream below.
            metaData.Duration = TimeSpan.FromSeconds(nfo.FileInfo.DurationInSeconds);

            // The NFO holds a single codec string, so it fills both CodecName and CodecLongName.
            metaData.PrimaryVideoStream = new VideoStream {
                Height = nfo.FileInfo.VideoHeight,
                Width = nfo.FileInfo.VideoWidth,
                CodecName = nfo.FileInfo.VideoCodec,
                CodecLongName = nfo.FileInfo.VideoCodec,
                Language = nfo.FileInfo.AudioLanguage,
                FrameRate = nfo.FileInfo.VideoFrameRate,
                BitRate = nfo.FileInfo.AudioBitRate,
                Duration = metaData.Duration,
            };
            // Only these fields are filled, and the other stream properties keep their defaults.
            metaData.PrimaryAudioStream = new AudioStream {
                CodecName = nfo.FileInfo.AudioCodec,
                CodecLongName = nfo.FileInfo.AudioCodec,
                Language = nfo.FileInfo.AudioLanguage,
                Channels = nfo.FileInfo.AudioChannels,
                SampleRateHz = nfo.FileInfo.AudioSampleRateHz,
                BitRate = nfo.FileInfo.AudioBitRate,
            };
            metaData.PrimarySubtitleStream = new SubtitleStream {
                Language = nfo.FileInfo.SubtitleLanguage,
            };
            return metaData;
        }

        /// <summary>
        /// 将视频数据转换为电影NFO数据
        /// </summary>
        /// <param name="video"></param>
        /// <returns>MovieNfo实例</returns>
        private static MovieNfo ConvertVideoToMovieNFO(Video video) {
            MovieNfo nfo = new();

            // Shared fields are set first, then stream details are copied from the stored
            // media-info row whose MainId matches the video ID.
            SetVideoNfoItemValue(nfo, video);

            //取得影片媒体信息
            MovieInfo movieInfo = MovieInfoDb.GetQueryable().First(i => i.MainId == video.ID)!;
            if (movieInfo is not null) {
                try {
                    try {
                        // Each stream group has its own try block, so a failure in the video
                        // fields still lets the audio and subtitle fields be written. Missing
                        // values fall back to an empty string or 0.
                        nfo.FileInfo.VideoCodec = movieInfo?.MetaData?.PrimaryVideoStream?.CodecLongName ?? "";
                        nfo.FileInfo.VideoWidth = movieInfo?.MetaData?.PrimaryVideoStream?.Width ?? 0;
                        nfo.FileInfo.VideoHeight = movieInfo?.MetaData?.PrimaryVideoStream?.Height ?? 0;
                        // Truncates to whole seconds; for example, 5400.9 s becomes 5400.
                        nfo.FileInfo.DurationInSeconds = (int)(movieInfo?.MetaData?.PrimaryVideoStream?.Duration.TotalSeconds ?? 0);
                    } catch {

                    }
                    try {
                        nfo.FileInfo.AudioCodec = movieInfo?.MetaData?.PrimaryAudioStream?.CodecLongName ?? "";
                        nfo.FileInfo.AudioLanguage = movieInfo?.MetaData?.PrimaryAudioStream?.Language ?? "";
                        nfo.FileInfo.AudioChannels = movieInfo?.MetaData?.PrimaryAudioStream?.Channels ?? 0;
                        nfo.FileInfo.AudioBitRate = movieInfo?.MetaData?.PrimaryAudioStream?.BitRate ?? 0;
                        nfo.FileInfo.AudioSampleRateHz = movieInfo?.MetaData?.PrimaryAudioStream?.SampleRateHz ?? 0;
                    } catch {

                    }
                    try {
                        nfo.FileInfo.SubtitleLanguage = movieInfo?.MetaData?.PrimarySubtitleStream?.Language ?? "";
                    } catch {

                    }
                } catch {//完全读取不了
                }
            }
            return nfo;
        }
        /// <summary>
        /// 将视频数据转换为电视剧NFO数据
        /// </summary>
        /// <param name="video"></param>
        /// <returns>TvShowNfo实例</returns>
        private static TvShowNfo ConvertVideoToTvShowNFO(Video video) {
            TvShowNfo nfo = new();

            SetVideoNfoItemValue(nfo, video);
            // TV-show NFOs also carry the TVDB id, whereas movie NFOs get stream details instead.
            nfo.TvdbId = video.TVDB;
            return nfo;
        }
        /// <summary>
        /// 设置影片信息
        /// </summary>
        /// <param name="video"></param>
        private static void SetVideoNfoItemValue(BaseNfoItem baseNfoItem, Video video) {
            baseNfoItem.Title = video.Name;
            // Alternate names are joined with "/", so ["A", "B"] gives "A/B". Import splits
            // OriginalTitle back into a collection.
            baseNfoItem.OriginalTitle = string.Join("/", video.SubNames) ?? "";
            // A year that is not numeric becomes 0, and a null rating becomes 0.
            baseNfoItem.Year = int.TryParse(video.Year, out int year) ? year : 0;
            baseNfoItem.Rating = video.Rating ?? 0;
            baseNfoItem.SeriesName = video.GroupName;
            baseNfoItem.Plot = video.Text;
            baseNfoItem.TagLine = video.TagLine;
            baseNfoItem.ImdbId = video.IMDB;
            baseNfoItem.TmdbId = video.TMDB;
            baseNfoItem.DouBanId = video.DouBan;
            //分级
            string mpaa = "NR";
            // Grades A to E map to US G, PG, PG-13, R and NC-17. Any other value, including null,
            // becomes US:NR, so the initial value is always replaced.
            switch (video.ABCDE) {
                case "A":
                    mpaa = "US:G";
                    break;
                case "B":
                    mpaa = "US:PG";
                    break;
                case "C":
                    mpaa = "US:PG-13";
                    break;
                case "D":
                    mpaa = "US:R";
                    break;
                case "E":
                    mpaa = "US:NC-17";
                    break;
                default:
                    mpaa = "US:NR";
                    break;
            }
            baseNfoItem.Mpaa = mpaa;
            baseNfoItem.Certification = mpaa;
            // A null collection stays null on the NFO item; a non-null one is copied into a new
            // list.
            baseNfoItem.Genres = video.Genres?.ToList();
            baseNfoItem.Countrys = video.Regions?.ToList();
            baseNfoItem.Actors = video.Actors?.ToList();
            baseNfoItem.Directors = video.Directors?.ToList();
            baseNfoItem.Languages = video.Languages?.ToList();
            baseNfoItem.Producers = video.Writers?.ToList();
        }
    }
}
