/*
 * Opens the per-folder LiteDB files that record scan state. The static constructor registers the
 * FolderScanIndex mapping once, before the first database is opened.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using LiteDB;

namespace eVideo.Server.LiteDb
{
    /// <summary>
    /// 媒体目录扫描索引（每个媒体目录一个 LiteDB 文件，记录子目录的最后修改时间）
    /// </summary>
    public static class FolderIndexDb
    {
        static FolderIndexDb()
        {
            // LiteDB 先登记类型映射、后填充其成员：多个扫描任务首次同时读写索引时会拿到不完整的映射
            // （读出的记录缺字段、写入丢字段），所以在交给扫描任务之前先建好
            BsonMapper.Global.Entity<FolderScanIndex>();
        }

        /// <summary>
        /// 打开某个媒体目录的索引库。以共享方式打开：文件只在每次读写时占用，
        /// 同一目录可同时被多个实例打开（扫描前检查与扫描时写入）
        /// </summary>
        /// <param name="mediaType">媒体类型</param>
        /// <param name="folder">媒体目录</param>
        public static LiteDatabase GetDbInstance(MediaType mediaType, string folder)
        {
            // Each call returns a new LiteDatabase that the caller owns and must dispose; the file
            // path comes from AppPathInfo for the given media type and folder.
            return new LiteDatabase(new ConnectionString
            {
                Filename = AppPathInfo.GetFolderIndexEdbPath(mediaType, folder),
                Connection = ConnectionType.Shared
            });
        }
    }
}
