/*
 * Maps one row of the Photo table through SqlSugar attributes and also serves as an observable
 * object for data binding. Title, Path, IsLove, IsPrivate and Poster raise change notifications
 * through SetProperty, while the other properties are plain. Album is stored as JSON text in one
 * column and Poster is not stored at all. Path and Folder use NOCASE collation, so SQLite compares
 * them without regard to case. SetLove changes the favorite flag in memory and, for a row that
 * already exists, writes that one column back. SetLoveCommand wraps SetLove and PlayCommand wraps
 * the default-viewer call, and each read of either builds a new command object.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.MediaCenter;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace eVideo.Server.Models
{
    /// <summary>
    /// 图片库中的图片
    /// </summary>
    [SugarTable("Photo")]
    public class Photo : ObservableObject
    {
        #region 公开属性
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 唯一标识（缩略图文件名）
        [SugarColumn(ColumnName = "Guid", IsNullable = true)]
        public string Guid { get; set; }
        // 标题（文件名）
        [SugarColumn(ColumnName = "Title", IsNullable = true)]
        public string Title { get; set => SetProperty(ref field, value); }
        // 文件路径
        [SugarColumn(ColumnName = "Path", ColumnDataType = "Text COLLATE NOCASE", IsNullable = true)]
        public string Path { get; set => SetProperty(ref field, value); }
        // 所在目录
        [SugarColumn(ColumnName = "Folder", ColumnDataType = "Text COLLATE NOCASE", IsNullable = true)]
        public string Folder { get; set; }
        // 扩展名
        [SugarColumn(ColumnName = "Extension", IsNullable = true)]
        public string Extension { get; set; }
        // 文件哈希
        [SugarColumn(ColumnName = "Hash", IsNullable = true)]
        public string Hash { get; set; }
        // 宽度
        [SugarColumn(ColumnName = "Width")]
        public int Width { get; set; }
        // 高度
        [SugarColumn(ColumnName = "Height")]
        public int Height { get; set; }
        // 文件大小
        [SugarColumn(ColumnName = "Length")]
        public long Length { get; set; }
        // 创建时间
        [SugarColumn(ColumnName = "CreationTime")]
        public DateTime CreationTime { get; set; }
        // 最后修改时间
        [SugarColumn(ColumnName = "LastWriteTime")]
        public DateTime LastWriteTime { get; set; }
        // 所属相册（相册的 Guid）
        [SugarColumn(ColumnName = "Album", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public ObservableCollection<string> Album { get; set; } = new();
        // 我的最爱
        [SugarColumn(ColumnName = "IsLove")]
        public bool IsLove { get; set => SetProperty(ref field, value); }
        // 隐私
        [SugarColumn(ColumnName = "IsPrivate")]
        public bool IsPrivate { get; set => SetProperty(ref field, value); }

        /// <summary>
        /// 缩略图路径（由页面按 Guid 取得）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string Poster { get; set => SetProperty(ref field, value); }
        #endregion

        #region 方法
        /// <summary>
        /// 设置我的最爱并保存
        /// </summary>
        /// <param name="isLove">为空时切换</param>
        public void SetLove(bool? isLove)
        {
            // A null argument toggles the flag, so false becomes true and true becomes false,
            // while true or false sets that value. Going through the property raises
            // PropertyChanged when the value changes, so bindings update before the database
            // write.
            IsLove = isLove ?? !IsLove;
            // ID is the identity key, so 0 means the photo has not been inserted yet, and in that
            // case the change stays in memory only.
            if (ID > 0)
            {
                // UpdateColumns limits the UPDATE to IsLove, so other unsaved edits on this object
                // are not written with it.
                Db.PhotoDb.GetUpdateable(this).UpdateColumns(i => new { i.IsLove }).ExecuteCommand();
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 用设置的看图程序打开
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [JsonIgnore]
        public ICommand PlayCommand => new RelayCommand(() => PhotoCenter.OpenPhotoUseDefaultApp(Path));

        /// <summary>
        /// 设置我的最爱（参数为 bool，为空时切换）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [JsonIgnore]
        public ICommand SetLoveCommand => new RelayCommand<bool?>(SetLove);
        #endregion
    }
}
