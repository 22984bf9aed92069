/*
 * Checks every folder recorded in the scan index for a media type and root folder against the
 * disk, splitting them into folders that are gone and folders whose write time no longer matches.
 * Folders whose recorded write time still matches appear in neither list.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.Server.LiteDb;
using LiteDB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Animation;

namespace eVideo.MediaCenter
{
    public class ScanIndex
    {
        /// <summary>
        /// 通过数据库扫描可用的目录
        /// </summary>
        /// <param name="folder"></param>
        public static void ScanInvalidFoldersByDbIndex(MediaType mediaType, string folder, out List<string> invalidFolders, out List<string> changedFolders)
        {
            List<string> invalids = new();
            List<string> changeds = new();

            // Reads the same index database that ScanClient fills when IsSaveIndex is set.
            var folderCollection = FolderIndexDb.GetDbInstance(mediaType, folder).GetCollection<FolderScanIndex>();
            // An empty collection leaves both output lists empty rather than null.
            if (folderCollection?.Count() > 0)
            {
                folderCollection.Query().ToList().ForEach(x =>
                {
                    try
                    {
                        // Any exception while checking a path, such as an invalid path string,
                        // places the folder in the invalid list.
                        var nowDirInfo = new DirectoryInfo(x.FolderPath);
                        if (!nowDirInfo.Exists)
                            invalids.Add(x.FolderPath);
                        else if (x.LastWriteTime != nowDirInfo.LastWriteTime.ToString("s"))
                            changeds.Add(x.FolderPath);
                    }
                    catch
                    {
                        invalids.Add(x.FolderPath);
                    }
                });
            }


            invalidFolders = invalids;
            changedFolders = changeds;
        }
    }
}
