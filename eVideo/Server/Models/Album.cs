/*
 * Defines the album record stored in the Album table and keeps open pages in step after an album
 * is saved or deleted. Setters that go through SetProperty raise change notifications so bound
 * views refresh, and Artists is stored as JSON text. UpdateUI hands copies made by Clone to the
 * album library page and, on a save, to the music page's current album, so no page ever holds the
 * caller's own instance.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using eVideo.ViewModel;
using SqlSugar;
using System.Collections.ObjectModel;

namespace eVideo.Server.Models
{
    /// <summary>
    /// 音乐专辑
    /// </summary>
    [SugarTable("Album")]
    public class Album : ObservableObject
    {
        #region 公开属性
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 唯一标识（封面文件名）
        [SugarColumn(ColumnName = "Guid", IsNullable = true)]
        public string Guid { get; set; }
        // 专辑名
        [SugarColumn(ColumnName = "Title", IsNullable = true)]
        public string Title { get; set => SetProperty(ref field, value); }
        // 艺术家
        [SugarColumn(ColumnName = "Artists", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public ObservableCollection<string> Artists { get; set => SetProperty(ref field, value); } = new();
        // 简介
        [SugarColumn(ColumnName = "Intro", IsNullable = true)]
        public string Intro { get; set => SetProperty(ref field, value); }
        // 封面路径
        [SugarColumn(ColumnName = "Poster", IsNullable = true)]
        public string Poster { get; set => SetProperty(ref field, value); }
        // 发行日期
        [SugarColumn(ColumnName = "CreationDate", IsNullable = true)]
        public string CreationDate { get; set => SetProperty(ref field, value); }
        #endregion

        #region 方法
        /// <summary>
        /// 复制（艺术家另行复制）
        /// </summary>
        public Album Clone()
        {
            // MemberwiseClone copies references, so without the next line the copy and the
            // original would share one Artists collection and an edit to one would show in the
            // other.
            var album = (Album)MemberwiseClone();
            // A null Artists becomes an empty collection in the copy rather than staying null.
            album.Artists = new(Artists ?? new());
            return album;
        }

        /// <summary>
        /// 同步专辑库页面与音乐库的当前专辑
        /// </summary>
        /// <param name="album">已保存或已删除的专辑</param>
        /// <param name="isDelete">是否已删除</param>
        public static void UpdateUI(Album album, bool isDelete = false)
        {
            if (album == null)
                return;
            // Runs on the UI thread through ModelUIUpdater; when there is no Application the
            // action does not run at all.
            ModelUIUpdater.Invoke(() =>
            {
                var locator = ViewModelLocator.Instance;
                // Every entry with the same ID is replaced by a fresh clone, or removed when
                // isDelete is true; if the album page is not open the collection is null and
                // Refresh does nothing.
                ModelUIUpdater.Refresh(locator?.PageMusicAlbumMainPanel?.PageJumpHelper?.Collection, i => i.ID == album.ID, album.Clone(), isDelete);
                var music = locator?.PageMusicMainPanel;
                // A deleted album is left as the music page's current album; only a save replaces
                // it, and only when the IDs match.
                if (!isDelete && music?.CurrentAlbum?.ID == album.ID)
                {
                    music.CurrentAlbum = album.Clone();
                }
            });
        }
        #endregion
    }
}
