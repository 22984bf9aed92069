/*
 * Maps one row of the PhotoAlbum table through SqlSugar and serves as an observable object for the
 * album pages. Title, Intro, CreationDate and Poster raise change notifications, and Poster is not
 * stored. UpdateUI takes an album that was saved or deleted and pushes copies of it into the album
 * page's item collection. On a save it also replaces the photo page's current album when the IDs
 * match.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using eVideo.ViewModel;
using SqlSugar;

namespace eVideo.Server.Models
{
    /// <summary>
    /// 相册（图片的 Album 列保存相册的 Guid）
    /// </summary>
    [SugarTable("PhotoAlbum")]
    public class PhotoAlbum : ObservableObject
    {
        #region 公开属性
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 唯一标识
        [SugarColumn(ColumnName = "Guid", IsNullable = true)]
        public string Guid { get; set; }
        // 相册名
        [SugarColumn(ColumnName = "Title", IsNullable = true)]
        public string Title { get; set => SetProperty(ref field, value); }
        // 简介
        [SugarColumn(ColumnName = "Intro", IsNullable = true)]
        public string Intro { get; set => SetProperty(ref field, value); }
        // 对应的图片目录（按目录建立的相册）
        [SugarColumn(ColumnName = "Folder", IsNullable = true)]
        public string Folder { get; set; }
        // 创建日期
        [SugarColumn(ColumnName = "CreationDate", IsNullable = true)]
        public string CreationDate { get; set => SetProperty(ref field, value); }

        /// <summary>
        /// 封面路径（相册中最新一张图片的缩略图，由页面取得）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string Poster { get; set => SetProperty(ref field, value); }
        #endregion

        #region 方法
        /// <summary>
        /// 复制
        /// </summary>
        public PhotoAlbum Clone()
        {
            // MemberwiseClone gives a shallow copy. Every stored member here is an int or a
            // string, so the copy can be changed without touching the original's values.
            return (PhotoAlbum)MemberwiseClone();
        }

        /// <summary>
        /// 同步相册库页面与图片库的当前相册
        /// </summary>
        /// <param name="album">已保存或已删除的相册</param>
        /// <param name="isDelete">是否已删除</param>
        public static void UpdateUI(PhotoAlbum album, bool isDelete = false)
        {
            if (album == null)
                return;
            ModelUIUpdater.Invoke(() =>
            {
                var locator = ViewModelLocator.Instance;
                // Each target receives its own Clone, so the page collection, the current album
                // and the caller never hold the same instance. Items are matched by ID.
                ModelUIUpdater.Refresh(locator?.PhotoAlbumMainPanelViewModel?.PageJumpHelper?.Collection, i => i.ID == album.ID, album.Clone(), isDelete);
                var photo = locator?.PhotoMainPanelViewModel;
                // After a delete the photo page's current album is left as it is. After a save it
                // is replaced only when it is the same album by ID.
                if (!isDelete && photo?.CurrentPhotoAlbum?.ID == album.ID)
                {
                    photo.CurrentPhotoAlbum = album.Clone();
                }
            });
        }
        #endregion
    }
}
