/*
 * Stores photos and photo albums in one database, with the PhotoAlbum table created by the
 * constructor. Each photo keeps its album memberships as a list of album Guids. Deleting an album
 * first removes its Guid from every photo that lists it and then deletes the album row. Deleting a
 * photo removes its thumbnail file first. UpdateReGetFileInfo reads a photo's file again and
 * copies the fresh metadata onto the stored row.
 */
using eVideo.Data;
using eVideo.Server.Models;
using eVideo.Server.Models.Abstract;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace eVideo.Server.Dbs
{
    /// <summary>
    /// 图像数据库
    /// </summary>
    public class PhotoDb : SqlSugarDbAbstract<Photo>
    {
        public override string DbFileName => "photo";

        public object Locker { get; } = new object();

        public PhotoDb() : base(false)
        {
            ORM.CodeFirst.InitTables(typeof(PhotoAlbum));
        }

        /// <summary>
        /// 添加一个PhotoAlbum
        /// </summary>
        public PhotoAlbum InsertPhotoAlbum(PhotoAlbum photoAlbum)
        {
            return ORM.Insertable(photoAlbum).ExecuteReturnEntity();
        }

        /// <summary>
        /// 删除一个相簿
        /// </summary>
        public bool DeletePhotoAlbum(PhotoAlbum photoAlbum)
        {

            // The Guid is wrapped in quotes so only whole list entries match the stored Album
            // text.
            string album = $"\"{photoAlbum.Guid}\"";
            // Only ID and Album are loaded, and the rows are processed in pages of 300 to keep
            // memory bounded.
            ORM.Queryable<Photo>().Where(i => i.Album.ToString().Contains(album)).Select(i => new Photo()
            {
                ID = i.ID,
                Album = i.Album
            }).ForEach(item =>
            {
                // The album Guid is removed from the list and only the Album column is written
                // back, so the photo's other columns stay unchanged.
                item.Album.Remove(photoAlbum.Guid);
                ORM.Updateable(item).UpdateColumns(i => new
                {
                    Album = i.Album
                }).ExecuteCommand();
            }, 300);

            return ORM.Deleteable(photoAlbum).ExecuteCommand() > 0;
        }


        public override bool Delete(Photo obj)
        {
            try
            {
                // Thumbnail file errors are ignored, and the photo row is deleted regardless.
                File.Delete(AppPathInfo.GetPhotoThumbnailPath(obj.Guid));
            }
            catch
            {

            }

            return base.Delete(obj);
        }


        /// <summary>
        /// 更新相簿
        /// </summary>
        internal void UpdatePhotoAlbum(PhotoAlbum currentAlbum)
        {
            ORM.Updateable(currentAlbum).ExecuteCommand();
        }
        /// <summary>
        /// 更新重新获取文件信息
        /// </summary>
        /// <param name="oldPhoto">旧的Photo数据对象</param>
        internal void UpdateReGetFileInfo(Photo oldPhoto)
        {
            var newPhoto = eVideo.MediaCenter.PhotoCenter.GetPhotoByFile(oldPhoto.Path);
            // A null result means the file could not be read, and the stored row is left
            // unchanged.
            if (newPhoto != null)
            {
                // Only file-derived fields are copied, so the row keeps its ID, path and album
                // memberships.
                oldPhoto.CreationTime = newPhoto.CreationTime;
                oldPhoto.LastWriteTime = newPhoto.LastWriteTime;
                oldPhoto.Hash = newPhoto.Hash;
                oldPhoto.Width = newPhoto.Width;
                oldPhoto.Height = newPhoto.Height;
                oldPhoto.Title = newPhoto.Title;
                oldPhoto.Length = newPhoto.Length;
                this.Update(oldPhoto);
            }



        }
    }
}
