/*
 * Defines the music track record stored in the Music table and keeps the library page, the play
 * list and the details page in step with it. UpdateUI reloads the row before replacing entries,
 * matching the library page by ID but the play list by file path. SetIsLove saves only the IsLove
 * column, then copies the flag onto the details page's current track and onto every play list
 * entry with the same path. SetIsLoveCommand is created lazily and cleared by both Clone and
 * Dispose, so that each instance builds its own command.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Server.Models.Json;
using eVideo.ViewModel;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace eVideo.Server.Models
{
    /// <summary>
    /// 音乐库中的音乐
    /// </summary>
    [SugarTable("Music")]
    public class Music : ObservableObject, IDisposable
    {
        #region 公开属性
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 标题
        [SugarColumn(ColumnName = "Title", IsNullable = true)]
        public string Title { get; set => SetProperty(ref field, value); }
        // 艺术家
        [SugarColumn(ColumnName = "Artists", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public ObservableCollection<string> Artists { get; set => SetProperty(ref field, value); } = new();
        // 旧版的歌手文本（数组化之前，只用于数据库升级）
        [SugarColumn(ColumnName = "Singer", IsNullable = true)]
        public string Singer { get; set; }
        // 专辑名
        [SugarColumn(ColumnName = "Album", IsNullable = true)]
        public string Album { get; set => SetProperty(ref field, value); }
        // 文件路径
        [SugarColumn(ColumnName = "Path", ColumnDataType = "Text COLLATE NOCASE", IsNullable = true)]
        public string Path { get; set; }
        // 文件名（不含扩展名）
        [SugarColumn(ColumnName = "FileName", IsNullable = true)]
        public string FileName { get; set; }
        // 所在目录
        [SugarColumn(ColumnName = "Folder", ColumnDataType = "Text COLLATE NOCASE", IsNullable = true)]
        public string Folder { get; set; }
        // 扩展名（小写，带点）
        [SugarColumn(ColumnName = "ExtenSion", IsNullable = true)]
        public string ExtenSion { get; set; }
        // 比特率
        [SugarColumn(ColumnName = "BitRate")]
        public int BitRate { get; set; }
        // 采样率
        [SugarColumn(ColumnName = "SampleRate")]
        public int SampleRate { get; set; }
        // 时长（mm:ss）
        [SugarColumn(ColumnName = "Duration", IsNullable = true)]
        public string Duration { get; set; }
        // 文件大小
        [SugarColumn(ColumnName = "Length", IsNullable = true)]
        public int? Length { get; set; }
        // 文件最后修改时间
        [SugarColumn(ColumnName = "LastWriteTime", IsNullable = true)]
        public DateTime? LastWriteTime { get; set; }
        // 是否内嵌歌词
        [SugarColumn(ColumnName = "IsEmBedLrc")]
        public bool IsEmBedLrc { get; set => SetProperty(ref field, value); }
        // 是否内嵌封面
        [SugarColumn(ColumnName = "IsEmBedPic")]
        public bool IsEmBedPic { get; set => SetProperty(ref field, value); }
        // 我的最爱
        [SugarColumn(ColumnName = "IsLove")]
        public bool IsLove { get; set => SetProperty(ref field, value); }
        // 所在歌单（各歌单 Guid 连在一起）
        [SugarColumn(ColumnName = "SongListColleciton", IsNullable = true)]
        public string SongListColleciton { get; set; }
        // 整轨音乐的分轨（来自 .cue）
        [SugarColumn(ColumnName = "CueTracks", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public ObservableCollection<CueTrack> CueTracks { get; set; }
        #endregion

        #region 方法
        /// <summary>
        /// 复制（艺术家另行复制）
        /// </summary>
        public Music Clone()
        {
            // A shallow copy would otherwise share the cached command, whose delegate is bound to
            // the original's SetIsLove; clearing it below makes the copy build its own command on
            // first use.
            var music = (Music)MemberwiseClone();
            music.Artists = new(Artists ?? new());
            music._SetIsLoveCommand = null;
            return music;
        }

        /// <summary>
        /// 同步音乐库页面（按数据库中的最新数据）与播放列表
        /// </summary>
        /// <param name="music">已更新或已删除的音乐</param>
        /// <param name="isDelete">是否已删除</param>
        public static void UpdateUI(Music music, bool isDelete = false)
        {
            if (music == null)
                return;
            // This query runs on the calling thread, before the UI invoke. On an update the page
            // shows what the database actually holds, and if no row has this ID the caller's
            // object is cloned instead. On a delete newMusic is null, which Refresh never uses
            // because it only removes.
            var newMusic = isDelete ? null : Db.MusicDb.GetQueryable().First(i => i.ID == music.ID) ?? music.Clone();
            ModelUIUpdater.Invoke(() =>
            {
                ModelUIUpdater.Refresh(ViewModelLocator.Instance?.PageMusicMainPanel?.PageJumpHelper?.Collection, i => i.ID == music.ID, newMusic, isDelete);
                // The play list is matched by Path rather than ID, so a track that appears several
                // times is replaced or removed everywhere, with all entries sharing one clone.
                ModelUIUpdater.Refresh(GlobalData.MusicConfig?.PlayList, i => i.Path == music.Path, newMusic?.Clone(), isDelete);
            });
        }

        /// <summary>
        /// 设置我的最爱并保存，同步正在播放的同一首
        /// </summary>
        /// <param name="isLove">为空时切换</param>
        public void SetIsLove(bool? isLove)
        {
            // A null argument toggles the flag, turning true into false and false into true.
            IsLove = isLove ?? !IsLove;
            // An unsaved track with ID 0 changes only in memory.
            if (ID > 0)
            {
                // Writing only IsLove keeps other unsaved edits to this instance out of the
                // database.
                Db.MusicDb.GetUpdateable(this).UpdateColumns(i => new { i.IsLove }).ExecuteCommand();
            }

            ModelUIUpdater.Invoke(() =>
            {
                var current = ViewModelLocator.Instance?.PageMusicDetailsInfo?.CurrentMusic;
                // Matched by file path, because the details page and the play list may each hold a
                // separate instance of the same file.
                if (current != null && current.Path == Path)
                {
                    current.IsLove = IsLove;
                }
                // A null MusicConfig or PlayList gives an empty sequence, so the loop simply does
                // nothing.
                foreach (var item in GlobalData.MusicConfig?.PlayList?.Where(i => i.Path == Path) ?? Enumerable.Empty<Music>())
                {
                    item.IsLove = IsLove;
                }
            });
        }

        /// <summary>
        /// 释放为界面创建的命令（再次使用时重新创建）
        /// </summary>
        public void Dispose()
        {
            // Only the cached command is released; the next read of SetIsLoveCommand creates a new
            // one.
            _SetIsLoveCommand = null;
            GC.SuppressFinalize(this);
        }
        #endregion

        #region 命令
        /// <summary>
        /// Backing cache for SetIsLoveCommand; it stays null until the command is first read.
        /// </summary>
        private RelayCommand<bool?> _SetIsLoveCommand;

        /// <summary>
        /// 设置我的最爱（参数为 bool，为空时切换）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [JsonIgnore]
        public ICommand SetIsLoveCommand => _SetIsLoveCommand ??= new RelayCommand<bool?>(SetIsLove);
        #endregion
    }
}
