/*
 * Writes every file under a folder, subfolders included, into a new zip archive. Entry paths are
 * relative to the folder, compression is set to optimal, and each entry keeps the file's last
 * write time. Sources are opened with read-write and delete sharing, so files held open by others
 * can still be read.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace eVideo.Tools.Helper
{
    /// <summary>
    /// 压缩文件夹（数据备份）
    /// </summary>
    public static class SharpZipHelper
    {
        /// <summary>
        /// 把文件夹及其子目录的全部文件压缩成 zip 文件（正在使用中的数据库文件也能读取）
        /// </summary>
        /// <param name="zipFilePath">生成的 zip 文件路径</param>
        /// <param name="folderPath">压缩的文件夹</param>
        public static void ZipFolder(string zipFilePath, string folderPath)
        {
            var root = Path.GetFullPath(folderPath);
            var zipFullPath = Path.GetFullPath(zipFilePath);
            using var zipStream = new FileStream(zipFullPath, FileMode.Create, FileAccess.Write, FileShare.None);
            using var archive = new ZipArchive(zipStream, ZipArchiveMode.Create);
            foreach (var file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
            {
                // Skips the archive itself when it is created inside the folder being zipped, so
                // it never reads its own output.
                if (string.Equals(Path.GetFullPath(file), zipFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // Entry names use forward slashes: sub\a.db becomes sub/a.db.
                var entryName = Path.GetRelativePath(root, file).Replace('\\', '/');
                var entry = archive.CreateEntry(entryName, CompressionLevel.Optimal);
                entry.LastWriteTime = File.GetLastWriteTime(file);
                using var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                using var target = entry.Open();
                source.CopyTo(target);
            }
        }
    }
}
