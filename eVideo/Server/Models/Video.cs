/*
 * Maps one row of the Video table, a movie or a TV show, through SqlSugar and serves as an
 * observable object for the library pages. List fields such as Genres and Actors are stored as
 * JSON text, and the older single-text columns stay mapped for upgrades and queries. The image,
 * view and series properties live only in memory. CloneVideo makes a copy with its own lists, and
 * Edit hands that copy to the edit window and copies every writable property back after a save.
 * Play resolves a file, records it as seen and launches it, and Delete asks first, then removes
 * the database data, the page item and optionally the files on disk. Each command property builds
 * a new RelayCommand on every read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using eVideo.Server.Models.Extend;
using eVideo.Tools.Helper;
using eVideo.ViewModel;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Server.Models
{
    /// <summary>
    /// 影视库中的视频（电影或剧集）
    /// </summary>
    [SugarTable("Video")]
    public class Video : ObservableObject
    {
        #region 公开属性
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 视频类型
        [SugarColumn(ColumnName = "VideoType")]
        public VideoDBType VideoType { get; set => SetProperty(ref field, value); }
        // 名称
        [SugarColumn(ColumnName = "Name", IsNullable = true)]
        public string Name { get; set => SetProperty(ref field, value); }
        // 别名
        [SugarColumn(ColumnName = "SubNames", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public ObservableCollection<string> SubNames { get; set => SetProperty(ref field, value); } = new();
        // 本地路径（电影为文件，剧集为目录）
        [SugarColumn(ColumnName = "FilePath", ColumnDataType = "Text COLLATE NOCASE", IsNullable = true)]
        public string Path { get; set => SetProperty(ref field, value); }
        // 旧版合集的目录（只用于数据库升级）
        [SugarColumn(ColumnName = "FolderPath", IsNullable = true)]
        public string FolderPath { get; set; }
        // 所属系列名
        [SugarColumn(ColumnName = "GroupName", IsNullable = true)]
        public string GroupName { get; set => SetProperty(ref field, value); }
        // 年代
        [SugarColumn(ColumnName = "Year", IsNullable = true)]
        public string Year { get; set => SetProperty(ref field, value); }
        // 类型
        [SugarColumn(ColumnName = "Genres", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public ObservableCollection<string> Genres { get; set => SetProperty(ref field, value); } = new();
        // 地区
        [SugarColumn(ColumnName = "Regions", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public ObservableCollection<string> Regions { get; set => SetProperty(ref field, value); } = new();
        // 语言
        [SugarColumn(ColumnName = "Languages", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public ObservableCollection<string> Languages { get; set => SetProperty(ref field, value); } = new();
        // 演员
        [SugarColumn(ColumnName = "Actors", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public ObservableCollection<string> Actors { get; set => SetProperty(ref field, value); } = new();
        // 导演
        [SugarColumn(ColumnName = "Directors", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public ObservableCollection<string> Directors { get; set => SetProperty(ref field, value); } = new();
        // 编剧
        [SugarColumn(ColumnName = "Writers", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public ObservableCollection<string> Writers { get; set => SetProperty(ref field, value); } = new();
        // 简介
        [SugarColumn(ColumnName = "Text", IsNullable = true)]
        public string Text { get; set => SetProperty(ref field, value); }
        // 一句话简介
        [SugarColumn(ColumnName = "TagLine", IsNullable = true)]
        public string TagLine { get; set => SetProperty(ref field, value); }
        // 评分
        [SugarColumn(ColumnName = "Rating", IsNullable = true)]
        public double? Rating { get; set => SetProperty(ref field, value); }
        // 分级（ABCDE）
        [SugarColumn(ColumnName = "ABCDE", IsNullable = true)]
        public string ABCDE { get; set => SetProperty(ref field, value); }
        // 年龄分级
        [SugarColumn(ColumnName = "Age", IsNullable = true)]
        public string Age { get; set => SetProperty(ref field, value); }
        // 片长
        [SugarColumn(ColumnName = "Timer", IsNullable = true)]
        public string Timer { get; set => SetProperty(ref field, value); }
        // 文件大小
        [SugarColumn(ColumnName = "FileSize", IsNullable = true)]
        public string FileSize { get; set => SetProperty(ref field, value); }
        // 画面高度（1080、2160…）
        [SugarColumn(ColumnName = "Pixel", IsNullable = true)]
        public int? Pixel { get; set => SetProperty(ref field, value); }
        // 豆瓣ID
        [SugarColumn(ColumnName = "DouBan", IsNullable = true)]
        public string DouBan { get; set; }
        // IMDB ID
        [SugarColumn(ColumnName = "IMDB", IsNullable = true)]
        public string IMDB { get; set; }
        // TMDB ID
        [SugarColumn(ColumnName = "TMDB", IsNullable = true)]
        public string TMDB { get; set; }
        // TVDB ID
        [SugarColumn(ColumnName = "TVDB", IsNullable = true)]
        public string TVDB { get; set; }
        // 详情页网址
        [SugarColumn(ColumnName = "Url", IsNullable = true)]
        public string Url { get; set; }
        // 是否由NFO文件导入
        [SugarColumn(ColumnName = "IsFromNFO")]
        public bool IsFromNFO { get; set; }
        // 我的最爱
        [SugarColumn(ColumnName = "IsLove")]
        public bool IsLove { get; set => SetProperty(ref field, value); }
        // 隐私
        [SugarColumn(ColumnName = "IsPrivate")]
        public bool IsPrivate { get; set => SetProperty(ref field, value); }
        // 看过
        [SugarColumn(ColumnName = "IsSeen")]
        public bool IsSeen { get; set => SetProperty(ref field, value); }
        // 最后播放时间（yyMMddHH）
        [SugarColumn(ColumnName = "LastPlayDate", IsNullable = true)]
        public string LastPlayDate { get; set => SetProperty(ref field, value); }
        // 最后播放的一集（文件名）
        [SugarColumn(ColumnName = "LastPlayEpisode", IsNullable = true)]
        public string LastPlayEpisode { get; set => SetProperty(ref field, value); }

        #region 旧版的文本列（数组化之前，只用于数据库升级与查询条件）
        // 类型
        [SugarColumn(ColumnName = "Type", IsNullable = true)]
        public string Type { get; set; }
        // 地区
        [SugarColumn(ColumnName = "Region", IsNullable = true)]
        public string Region { get; set; }
        // 语言
        [SugarColumn(ColumnName = "Language", IsNullable = true)]
        public string Language { get; set; }
        // 别名
        [SugarColumn(ColumnName = "SubName", IsNullable = true)]
        public string SubName { get; set; }
        // 演员
        [SugarColumn(ColumnName = "Stars", IsNullable = true)]
        public string Stars { get; set; }
        // 导演
        [SugarColumn(ColumnName = "Director", IsNullable = true)]
        public string Director { get; set; }
        // 编剧
        [SugarColumn(ColumnName = "Writer", IsNullable = true)]
        public string Writer { get; set; }
        #endregion

        #region 不存入数据库
        /// <summary>
        /// 是否为合集（剧集）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public bool IsCollection => VideoType == VideoDBType.TVShow;

        /// <summary>
        /// 海报路径（由 FetchVideoImage 取得，或编辑时选择的图片）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string Image { get; set => SetProperty(ref field, value); }

        /// <summary>
        /// 背景图路径
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string ImageBackground { get; set => SetProperty(ref field, value); }

        /// <summary>
        /// Logo路径
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string ImageLogo { get; set => SetProperty(ref field, value); }

        /// <summary>
        /// 视频项目上显示的评分、分级、清晰度
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public VideoView VideoView { get; set => SetProperty(ref field, value); }

        /// <summary>
        /// 所属系列（系列合并显示时使用）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public Series Series { get; set => SetProperty(ref field, value); }
        #endregion
        #endregion

        #region 方法
        /// <summary>
        /// 复制（数组另行复制，修改副本不影响原对象）
        /// </summary>
        public Video CloneVideo()
        {
            // MemberwiseClone copies the list references too. Without the steps below, the copy
            // and this object would share each collection, and edits made in the edit window would
            // change this object.
            var video = (Video)MemberwiseClone();
            // The ObservableCollection constructor copies the items into a new collection. A null
            // list on this object becomes an empty one, so the copy never has a null list.
            video.SubNames = new(SubNames ?? new());
            video.Genres = new(Genres ?? new());
            video.Regions = new(Regions ?? new());
            video.Languages = new(Languages ?? new());
            video.Actors = new(Actors ?? new());
            video.Directors = new(Directors ?? new());
            video.Writers = new(Writers ?? new());
            return video;
        }

        /// <summary>
        /// 播放：电影播放文件；剧集播放上次看到的一集，没有则播放第一集。并记录为看过
        /// </summary>
        public void Play()
        {
            // A movie plays its own file. For a TV show Path is a folder, and it is replaced by an
            // episode file below.
            string file = Path;
            if (VideoType == VideoDBType.TVShow)
            {
                // Stored show information for this ID is preferred. The folder is read again
                // through VideoCenter only when there is none.
                var tvShowInfo = Db.TvShowInfoDb.GetTvShowInfo(ID) ?? VideoCenter.GetTvShowInfo(Path, false, false);
                // Flattens all seasons in order, skipping any whose Episodes is null. For example,
                // seasons [e1, e2], null and [e3] give e1, e2, e3.
                var episodes = tvShowInfo?.Seasons?.Where(i => i.Episodes != null).SelectMany(i => i.Episodes).ToList();
                // The last watched episode is found by Title. When LastPlayEpisode is null or
                // matches nothing, the first episode in that flattened order is used.
                var episode = episodes?.FirstOrDefault(i => i.Title == LastPlayEpisode) ?? episodes?.FirstOrDefault();
                // Null here means there is no show information, no seasons or no episodes at all.
                // The user is told, and nothing is recorded or launched.
                if (episode == null)
                {
                    MessageBox.Error("没有找到可以播放的剧集！", "播放失败");
                    return;
                }
                file = episode.FilePath;
            }

            //记录为看过（文件不存在时由播放方法提示）
            if (File.Exists(file))
            {
                // Seen state is recorded only when the resolved file exists. LastPlayDate uses
                // two-digit year, month, day and hour, so within one century the strings sort in
                // time order.
                IsSeen = true;
                LastPlayDate = $"{DateTime.Now:yyMMddHH}";
                if (VideoType == VideoDBType.TVShow)
                {
                    // The type name is written out in full because the Path property shadows
                    // System.IO.Path inside this class. The saved value is the file name without
                    // its folder or extension.
                    LastPlayEpisode = System.IO.Path.GetFileNameWithoutExtension(file);
                }
                // ID 0 means the video has not been inserted, so the changes stay in memory.
                if (ID > 0)
                {
                    // Only the three play-tracking columns are updated, so any other unsaved edits
                    // on this object are left out of the write.
                    Db.MainDb.ORM.Updateable(this).UpdateColumns(it => new
                    {
                        it.IsSeen,
                        it.LastPlayDate,
                        it.LastPlayEpisode
                    }).ExecuteCommand();
                }
            }

            // For a TV show, the file here is the episode path, not the folder.
            VideoCenter.PlayerUseDefaultApp(file);
        }

        /// <summary>
        /// 打开编辑窗口编辑副本，保存后把结果写回本对象
        /// </summary>
        /// <returns>是否已保存</returns>
        public bool Edit()
        {
            // When this check returns true, the edit window is not opened and the method reports
            // nothing saved.
            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return false;
            }

            // The window edits a CloneVideo copy, so cancelling leaves this object and its lists
            // untouched.
            var window = new eVideo.Window.VideoAddOrEditWindow(EditMode.Edit, CloneVideo(), VideoType)
            {
                Owner = Application.Current?.MainWindow
            };
            window.ShowDialog();
            // Anything but EditMode.Save after the dialog closes counts as not saved, including a
            // missing view model.
            if (window.VM?.EditMode != EditMode.Save)
            {
                return false;
            }

            //写回已保存的数据（只读属性与命令除外）
            foreach (var property in typeof(Video).GetProperties())
            {
                // Get-only properties such as IsCollection and the command properties have no
                // setter and are skipped, as are indexers, while ID is included. The lists are
                // assigned by reference, so afterwards this object shares them with the window's
                // CurrentVideo. Each setter raises PropertyChanged for changed values, so bound
                // views refresh.
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(this, property.GetValue(window.VM.CurrentVideo));
                }
            }
            return true;
        }

        /// <summary>
        /// 删除视频
        /// </summary>
        /// <param name="isEdit">是否已在影视库中（是则删除数据库数据与缓存图片，并从影视库页面移除）</param>
        /// <param name="deleteWithFile">是否同时删除本地文件（剧集为整个目录）</param>
        /// <returns>用户确认并已删除返回 true</returns>
        public bool Delete(bool isEdit, bool deleteWithFile)
        {
            // The warning mentions the local files only when they will be deleted as well.
            var tips = deleteWithFile
                ? $"确定要删除 {Name} 及其本地文件吗？删除的文件将无法恢复！"
                : $"确定要删除 {Name} 吗？";
            // Any answer other than OK cancels before anything is removed.
            if (MessageBox.Ask(tips, "删除确认") != MessageBoxResult.OK)
            {
                return false;
            }

            // Both conditions are needed, because a video that is only being added or was never
            // inserted has no database data or page item to remove.
            if (isEdit && ID > 0)
            {
                Db.MainDb.DeleteVideoAndData(this);
                // Dispatcher.Invoke runs the removal on the UI thread and waits for it to finish.
                // When there is no Application, the page is not touched.
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    var collection = ViewModelLocator.Instance?.PageVideoMainPanelViewModel?.PageJumpHelper?.Collection;
                    // The page item is found by ID, since it may be a different instance from this
                    // one.
                    var item = collection?.FirstOrDefault(i => i.ID == ID);
                    if (item != null)
                    {
                        collection.Remove(item);
                    }
                });
            }

            // File deletion does not depend on isEdit, so files can be removed for a video that is
            // not in the library.
            if (deleteWithFile)
            {
                try
                {
                    // A TV show's Path is a folder, and the recursive delete removes every season
                    // and episode file under it.
                    if (VideoType == VideoDBType.TVShow)
                    {
                        Directory.Delete(Path, true);
                    }
                    else
                    {
                        File.Delete(Path);
                    }
                }
                catch (Exception ex)
                {
                    // A failed file deletion is shown to the user, but the method still returns
                    // true because the confirmed database removal has already happened.
                    MessageBox.Error(ex.Message, "删除文件失败");
                }
            }
            return true;
        }

        /// <summary>
        /// 在资源管理器中打开并选中视频文件（剧集为目录）
        /// </summary>
        public void OpenFolder()
        {
            // Both checks are needed because Path is a file for a movie and a folder for a TV
            // show. VideoType is not consulted here.
            if (File.Exists(Path) || Directory.Exists(Path))
            {
                OpenFileOrFolderPathHelper.OpenPath(Path);
            }
            else
            {
                MessageBox.Error("视频文件或目录不存在或已删除！", "打开失败");
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 播放
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [JsonIgnore]
        public ICommand PlayCommand => new RelayCommand(Play);

        /// <summary>
        /// 编辑
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [JsonIgnore]
        public ICommand EditCommand => new RelayCommand(() => Edit());

        /// <summary>
        /// 打开所在文件夹
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [JsonIgnore]
        public ICommand OpenFolderCommand => new RelayCommand(OpenFolder);
        #endregion
    }
}
