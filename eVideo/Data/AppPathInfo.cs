/*
 * Builds the file-system locations the application uses, all under the executable's base
 * directory. Each folder property goes through BuilderFolder, which joins the segments with
 * trailing separators and creates the directory if it is missing. Reading a folder property can
 * therefore create that folder on disk. The Get…Path helpers append an ID, GUID or fixed file name
 * plus an extension to one of these folders, and they return a path without creating the file. A
 * second region reads the running assembly's version, asks a remote endpoint for the latest
 * version and, if it differs, offers to open a download page.
 */
using eVideo.Data.Enum.Base;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Helper;
using HandyControl.Controls;
using System.IO;
using System.Linq;
using System.Windows;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Data {
    public static class AppPathInfo {
        #region AppPathInfo

        /// <summary>
        /// APP名称
        /// </summary>
        internal static readonly string AppName = "易影视 | 本地电影视频管理";

        /// <summary>
        /// 应用程序根目录
        /// </summary>
        internal static string AppBaseFolder {
            get {
                // BuilderFolder skips an empty segment, so this yields the base directory itself,
                // which is still created if absent.
                return BuilderFolder("");
            }
        }
        /// <summary>
        /// 应用程序数据目录
        /// </summary>
        internal static string AppDataFolder {
            get {
                return BuilderFolder("Data");
            }
        }
        /// <summary>
        /// 配置文件目录
        /// </summary>
        internal static string AppConfigFolder {
            get {
                return BuilderFolder("Data", "Config");
            }
        }
        /// <summary>
        /// 日志文件目录
        /// </summary>
        internal static string AppLogFolder {
            get {
                return BuilderFolder("Log");
            }
        }
        /// <summary>
        /// 扫描目录备份根路径
        /// </summary>
        internal static string FolderManagerFolder {
            get {
                return BuilderFolder("Data", "FolderManager");
            }
        }

        /// <summary>
        /// 数据库文件目录
        /// </summary>
        internal static string LocalDBFolder {
            get {
                return BuilderFolder("Data", "LocalDB", "3x");
            }
        }
        internal static string LocalDBSubFolder {
            get {
                // The last segment is the main database connection string's file name without its
                // extension. For example, a path ending in library.esql gives
                // Data\LocalDB\3x\library\, so each main database gets its own folder for
                // secondary databases.
                return BuilderFolder("Data", "LocalDB", "3x", Path.GetFileNameWithoutExtension(MainDb.ConnectionString));
            }
        }
        /// <summary>
        /// 信息码数据库存储目录
        /// </summary>
        internal static string LocalBaseInfoDBFolder {
            get {
                return BuilderFolder("Resources", "BaseInfo");
            }
        }
        #region 演职人员
        /// <summary>
        /// 演职人员头像存储位置
        /// </summary>
        internal static string PersonImageFolder {
            get {
                return BuilderFolder("Data", "PersonImage");
            }
        }

        /// <summary>
        /// 演职人员头像存储位置
        /// </summary>
        internal static string PersonImageHeadFolder {
            get {
                return BuilderFolder("Data", "PersonImage", "Head");
            }
        }
        #endregion

        /// <summary>
        /// 电影图片存储位置
        /// </summary>
        internal static string WebVideoImageFoder {
            get {
                return BuilderFolder("Data", "WebVideoImage");
            }
        }
        /// <summary>
        /// 专题（信息组）封面存储根目录
        /// <br>但凡信息组名称”相同“就算是同一类封面</br>
        /// </summary>
        internal static string SeriesImageFolder {
            get {
                return BuilderFolder("Data", "SeriesImage");
            }
        }
        /// <summary>
        /// 临时文件储存目录
        /// </summary>
        internal static string TempFolder {
            get {
                return BuilderFolder("Temp");
            }
        }

        /// <summary>
        /// 电视剧播放历史根目录
        /// </summary>
        internal static string VideoCollectionPlayHistory {
            get {
                return BuilderFolder("Data", "History", "TVShow");
            }
        }
        /// <summary>
        /// 编辑视频标签信息历史记录目录
        /// </summary>
        internal static string EditTagHistory {
            get {
                return BuilderFolder("Data", "History", "VideoEdit");
            }
        }
        /// <summary>
        /// 频道数据储存目录
        /// </summary>
        internal static string ChannelFolder {
            get {
                return BuilderFolder("Data", "Channel", "3x");
            }
        }
        /// <summary>
        /// 音乐播放列表储存目录
        /// </summary>
        internal static string MusicFolder {
            get {
                return BuilderFolder("Data", "Music", "3x");
            }
        }
        /// <summary>
        /// 获取音乐.lrc和封面图片缓存文件储存目录
        /// </summary>
        internal static string MusicCacheFolder {
            get {
                return BuilderFolder("Data", "Music", "3x", "Cache");
            }
        }
        /// <summary>
        /// 音乐专辑图片储存目录
        /// </summary>
        internal static string MusicAlbumFolder {
            get {
                return BuilderFolder("Data", "Music", "3x", "Album");
            }
        }
        /// <summary>
        /// 音乐播放列表图片储存目录
        /// </summary>
        internal static string MusicSongListCacheFolder {
            get {
                return BuilderFolder("Data", "Music", "3x", "SongList");
            }
        }
        /// <summary>
        /// 书籍储存目录
        /// </summary>
        internal static string BookFolder {
            get {
                return BuilderFolder("Data", "Book");
            }
        }
        /// <summary>
        /// 书籍图片储存目录
        /// </summary>
        internal static string BookImageFolder {
            get {
                return BuilderFolder("Data", "Book", "Image");
            }
        }
        /// <summary>
        /// 照片缩略图保存目录
        /// </summary>
        internal static string PhotoThumbnailFolder {
            get {
                return BuilderFolder("Data", "Photo", "Thumbnail");
            }
        }
        /// <summary>
        /// 视频库自定义文件目录
        /// </summary>
        internal static string VideoChannelCostomFolder {
            get {
                return BuilderFolder("Data", "Channel", "3x", "Costoms");
            }
        }

        /// <summary>
        /// 创建文件夹路径
        /// </summary>
        /// <param name="subfolder"></param>
        private static string BuilderFolder(params string[] subfolder) {
            // Each non-empty segment is followed by the platform separator, so every result ends
            // with a separator and callers append file names directly. For example, ("Data",
            // "Config") gives <base>Data\Config\ on Windows.
            string folder = "";
            foreach (string path in subfolder) {
                if (!string.IsNullOrEmpty(path)) {
                    folder += path + Path.DirectorySeparatorChar;
                }
            }
            var folder2 = AppDomain.CurrentDomain.BaseDirectory + folder;
            // This check runs on every property access. CreateDirectory also creates any missing
            // parent folders, and I/O or permission errors propagate to whoever read the property.
            if (!Directory.Exists(folder2)) {
                Directory.CreateDirectory(folder2);
            }
            return folder2;
        }

        /// <summary>
        /// 通过影片ID号码获取海报完整路径
        /// <para>配合eVideo.Server.Models.Video.VideoType（视频类型查找对应的目录）</para>
        /// </summary>
        /// <param name="ID">影片ID</param>
        internal static string GetVideoItemImagePathByID(VideoGetImagePathMode videoImageType, int ID) {
            // Returns only a path; the image may not exist. For example, Poster with ID 42 gives
            // <base>Data\VideoImage\42.emp, while other modes go into a sub-folder named after the
            // enum value.
            return $"{GetVideoItemImageFolder(videoImageType)}{ID}.emp";
        }

        /// <summary>
        /// 取得当前指定类型视频图片存储目录
        /// </summary>
        /// <param name="videoType"></param>
        internal static string GetVideoItemImageFolder(VideoGetImagePathMode videoImageType) {
            string folder;
            // Posters sit directly in Data\VideoImage instead of a Poster sub-folder, so existing
            // poster files keep resolving. Every other mode gets its own sub-folder.
            if (videoImageType == VideoGetImagePathMode.Poster) {
                //与老版本兼容
                folder = BuilderFolder("Data", "VideoImage");
            } else {
                folder = BuilderFolder("Data", "VideoImage", videoImageType.ToString());
            }
            return folder;
        }
        /// <summary>
        /// 通过影片ID号码获取视频高清图完整路径
        /// </summary>
        /// <param name="ID">影片ID</param>
        internal static string GetWebVideoItemPosterPathByID(int ID) {
            return $"{WebVideoImageFoder}{ID}.emp";
        }
        /// <summary>
        /// 取得视频标签编辑信息历史记录
        /// </summary>
        /// <param name="editDialogType">编辑对话框类型</param>
        internal static string GetEditTagHistroyJson(EditTagType editDialogType) {
            // The file name is the enum value's name, giving one JSON history file per edit dialog
            // type.
            return $"{EditTagHistory}{Path.DirectorySeparatorChar}{editDialogType}.json";
        }

        /// <summary>
        /// 取得合集指定季目录
        /// </summary>
        /// <param name="id">合集的ID</param>
        /// <param name="seasonName">季名称</param>
        internal static string GetVideoCollectionHistroySeasonFolder(int ID, string seasonName) {
            // The ID and the season name are inserted unchanged as two nested folder levels. The
            // season name must therefore be a valid folder name, and this folder is not created
            // here.
            return $"{VideoCollectionPlayHistory}\\{ID}\\{seasonName}\\";
        }

        /// <summary>
        /// 通过演职人员ID号码获取海报完整路径
        /// </summary>
        /// <param name="ID">ID</param>
        internal static string GetPersonItemPosterPathByID(int ID) {
            // These poster helpers all follow the same pattern: the folder, then the numeric ID,
            // then .emp. For example, ID 7 gives PersonImage\7.emp.
            return $"{PersonImageFolder}{ID}.emp";
        }
        internal static string GetBookItemPosterPathByID(int ID) {
            return $"{BookImageFolder}{ID}.emp";
        }

        internal static string GetBookCaseJsonPath() {
            // The bookcase is a single fixed-name JSON file inside the Book folder.
            return BookFolder + "bookcase.json";
        }
        /// <summary>
        /// 通过信息组ID号码获取信息组封面
        /// </summary>
        /// <param name="ID">信息组ID</param>
        internal static string GetSeriesItemPosterPathByID(int ID) {
            return $"{SeriesImageFolder}{ID}.emp";
        }
        /// <summary>
        /// 取得音乐.lrc文件缓存
        /// </summary>
        /// <param name="fileName">文件名（含扩展名）</param>
        internal static string GetMusicLrcCacheFile(string fileName) {
            // The given name is used as is and .lrc is appended. For example, song.mp3 gives
            // Cache\song.mp3.lrc.
            return MusicCacheFolder + fileName + ".lrc";
        }
        /// <summary>
        /// 取得音乐封面缓存文件
        /// </summary>
        /// <param name="fileNameNoExt">音乐文件名不含扩展名</param>
        internal static string GetMusicConverCacheFile(string fileNameNoExt) {
            // The cover cache uses the same Cache folder as lyrics, so a song's lyrics and cover
            // are told apart only by the .lrc or .png extension.
            return MusicCacheFolder + fileNameNoExt + ".png";
        }
        /// <summary>
        /// 获取专辑封面
        /// </summary>
        /// <param name="album"></param>
        /// <returns></returns>
        internal static string GetAlbumPoster(Album album) {
            // The file name comes only from the album's Guid, so renaming an album does not change
            // its cover path.
            return MusicAlbumFolder + album.Guid + ".png";
        }

        /// <summary>
        /// 获取音乐播放列表文件名
        /// </summary>
        internal static string GetMusicSongListCollectionJson() {
            // Saved song lists and the current play queue are two fixed-name JSON files side by
            // side in Music\3x.
            return MusicFolder + "songlist.json";
        }
        /// <summary>
        /// 获取音乐正在播放列表文件名
        /// </summary>
        internal static string GetMusicPlayListCollectionJson() {
            return MusicFolder + "playlist.json";
        }

        /// <summary>
        /// 获取播放列表图片路径
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        internal static string GetMusicSongListPosterPath(string guid) {
            // Song list covers are keyed by the list's GUID string plus .png.
            return MusicSongListCacheFolder + guid + ".png";
        }
        /// <summary>
        /// 获取照片缩略图路径
        /// </summary>
        /// <param name="photoGuid"></param>
        /// <returns></returns>
        internal static string GetPhotoThumbnailPath(string photoGuid) {
            // Thumbnails are keyed by the photo's GUID string and use the .emp extension, like the
            // other cached images.
            return PhotoThumbnailFolder + photoGuid + ".emp";
        }
        /// <summary>
        /// 处理文件名不支持命名的字符
        /// 默认处理：文件名不支持命名的字符处理成下划线“_”
        /// </summary>
        /// <param name="fileName">文件名</param>
        private static string ReplaceInvalidSymbolByFileName(string fileName) {
            // 定义不支持的字符集合
            string invalidChars = "\\/:*?\"<>|";

            // 遍历字符串中的每个字符
            for (int i = 0; i < invalidChars.Length; i++) {
                // Only these nine characters are replaced; other characters the file system
                // rejects, such as control characters, pass through. For example, "a:b?c" becomes
                // "a_b_c".
                char currentChar = invalidChars[i];

                // 检查当前字符是否在指定的集合中
                if (fileName.Contains(currentChar)) {
                    // 如果是，替换为 '_'
                    fileName = fileName.Replace(currentChar, '_');
                }
            }
            return fileName;
        }
        /// <summary>
        /// 获取媒体库媒体文件夹索引文件储存路径
        /// </summary>
        /// <param name="mediaType">媒体类型</param>
        internal static string GetMediaFolderIndexFolderPath(MediaType mediaType) {
            // Creates one index folder per media type, named after the enum value.
            return BuilderFolder("Data", "FolderManager", "Index", $"{mediaType}");
        }
        /// <summary>
        /// 获取当前媒体的文件夹路径的存档索引
        /// </summary>
        /// <param name="mediaType">媒体类型</param>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        internal static string GetFolderIndexEdbPath(MediaType mediaType, string folderPath) {
            // GetFullPath normalises the folder before hashing, so relative and absolute spellings
            // of the same folder map to the same .edb file. Paths that differ in letter case or a
            // trailing separator still give different hashes.
            return GetMediaFolderIndexFolderPath(mediaType) + ConvertHelper.String2Md5(Path.GetFullPath(folderPath)) + ".edb";
        }
        /// <summary>
        /// 取得一个临时存储文件
        /// </summary>
        /// <returns></returns>
        internal static string GetTempEMPFilePath() {
            // The "N" format gives 32 hex digits with no hyphens, so each call yields a fresh
            // name. The file itself is not created.
            return $"{TempFolder}{Guid.NewGuid().ToString("N")}.emp";
        }
        /// <summary>
        /// 取得一个临时存储文件
        /// </summary>
        /// <param name="extNoSpot">扩展名带“.”</param>
        internal static string GetTempCustomExtFilePath(string extNoSpot) {
            // A dot is always inserted before the argument. For example, "mp4" gives <guid>.mp4,
            // whereas ".mp4" would give <guid>..mp4.
            return $"{TempFolder}{Guid.NewGuid().ToString("N")}.{extNoSpot}";
        }
        /// <summary>
        /// 获取频道文件存储目录
        /// </summary>
        /// <param name="channelName">名称含扩展名.json</param>
        internal static string GetVideoChannelPath(string channelName) {
            // .json is appended here, so the channel name is joined straight onto the channel
            // folder.
            return ChannelFolder + channelName + ".json";
        }
        /// <summary>
        /// 获取视频频道自定义文件存储目录
        /// </summary>
        /// <param name="channelName">名称含扩展名.json</param>
        internal static string GetVideoChannelCostomPath(string channelName) {
            return VideoChannelCostomFolder + channelName + ".json";
        }
        /// <summary>
        /// 取得数据库存档
        /// </summary>
        internal static string GetLocalDBRandomOrFristFilePath() {
            // Takes the first .esql file at the top level of the database folder. GetFiles does
            // not guarantee an order, so when there are several files, which one wins depends on
            // the file system.
            var dber = Directory.GetFiles(LocalDBFolder, "*.esql", SearchOption.TopDirectoryOnly).FirstOrDefault();
            // File.Exists returns false for the null that FirstOrDefault gives on an empty folder,
            // which leads to the fallback below.
            if (File.Exists(dber)) {
                return dber;
            }
            // With no database present, a new name is built from the current time in yyMMddHHmmss
            // form. Only the path is returned.
            return LocalDBFolder + DateTime.Now.ToString("yyMMddHHmmss") + ".esql";
        }
        /// <summary>
        /// 取得副数据库存档
        /// </summary>
        /// <param name="dbName">当前副数据库的名称（后缀不要带）</param>
        internal static string GetLocalSubDBFilePath(string dbName) {
            // .esql is appended here, so dbName is given without an extension.
            return LocalDBSubFolder + Path.DirectorySeparatorChar + dbName + ".esql";
        }
        internal static string GetLocalBaseInfoDB() {
            return LocalBaseInfoDBFolder + "BaseInfo.db";
        }

        #endregion
        #region 软件版本
        public static string AppVersion {
            get {
                // Reads the version of the resource assembly and assumes it always carries one.
                // The same string is used for the update check below.
                return Application.ResourceAssembly.GetName().Version!.ToString();
            }
        }
        /// <summary>
        /// 获取最新版本
        /// </summary>
        /// <param name="name">视频版本名称为：VIDEO</param>
        /// <returns></returns>
        internal static string? GetNewVersion(string name = "VIDEO") {
            // The name selects which product's version is requested, and the response text is
            // returned unparsed.
            string http = "https://updates.example/ex/ver/getver.php?name=" + name;
            try {
                // .Result blocks the calling thread until the request finishes. Any failure,
                // including network errors, makes the method return null.
                var text = NetWebHelper.HttpClient.GetStringAsync(http).Result;
                return text;
            } catch (Exception) {
            }
            return null;
        }
        /// <summary>
        /// 获取最新版本描述
        /// </summary>
        /// <param name="name">视频版本名称为：VIDEO</param>
        /// <returns></returns>
        internal static string GetNewVersionDetails(string name = "VIDEO") {
            string http = "https://updates.example/ex/ver/getupdatainfo.php?name=" + name;
            try {
                // Any exception yields an empty string here, whereas GetNewVersion returns null on
                // failure.
                var text = NetWebHelper.HttpClient.GetString(http);
                return text;
            } catch (Exception) {
            }
            return "";
        }
        /// <summary>
        /// 检测是否有新版本，如果有新版本就询问是否更新
        /// </summary>
        /// <returns></returns>
        internal static void GetNewVersionIsCanUpAskToUp() {
            // The network check runs before any dialog is shown. If the latest version cannot be
            // fetched, the user is told they already have the latest version.
            if (GetNewVersionIsCanUp()) {
                if (MessageBox.Show("发现新版本，是否前往下载？", "检查更新",
                          MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.None)
                    == MessageBoxResult.OK) {
                    GotoDownLoadEVIDEO();
                }
            } else {
                MessageBox.Info("当前已是最新版！");
            }
        }
        /// <summary>
        /// 取得是否可以更新
        /// </summary>
        /// <returns>成功返回 true</returns>
        internal static bool GetNewVersionIsCanUp() {
            string newVer = GetNewVersion() ?? "";
            if (string.IsNullOrWhiteSpace(newVer)) {
                return false;
            }
            // This is a substring test, not a numeric comparison. Any non-blank server text that
            // does not contain the local version string counts as an update, so the server is
            // expected to return the full version of the current release.
            return !newVer.Contains(Application.ResourceAssembly.GetName().Version!.ToString());
        }

        /// <summary>
        /// 前往下载页面
        /// </summary>
        internal static void GotoDownLoadEVIDEO() {
            ProcessStartHelper.OpenUrl("https://support.example/products/download", true);
        }
        #endregion
    }
}
