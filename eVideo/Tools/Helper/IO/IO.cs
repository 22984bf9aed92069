/*
 * Provides folder and file helpers: finding files by extension across one or many folders, listing
 * subfolders, testing for an empty folder, copying a folder tree, and deleting or writing a file.
 * The GetFiles overloads are layered: a list of folders or a search option is expanded into root
 * folders, each root is filtered by extension, and that filter reads one folder's top-level files.
 * Subfolder listing recurses depth-first and skips hidden folders. Most failures are swallowed and
 * turn into empty lists or false rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;

namespace eVideo.Tools.Helper.IO
{
    /// <summary>
    /// Inside this namespace the name Directory means this class, so the framework type is always
    /// written as System.IO.Directory.
    /// </summary>
    public class Directory
    {


        #region Folders
        /// <summary>
        /// 获取多个文件夹下 ext后缀名的文件列表
        /// </summary>
        /// <param name="foldersList"></param>
        /// <param name="searchOption"></param>
        /// <param name="ext"></param>
        /// <returns></returns>
        internal static List<string> GetFiles(List<string> foldersList, SearchOption searchOption, params string[] ext)
        {
            // Roots are deduplicated on their trimmed text with List.Contains, which is
            // case-sensitive, so "C:\A" and "c:\a" are both kept.
            List<string> roots = new();

            foreach (var item in foldersList)
            {
                if (!roots.Contains(item.Trim()))
                    roots.Add(item.Trim());
            }

            // add all subfolder
            if (searchOption == SearchOption.AllDirectories)
            {
                foreach (string s in foldersList)
                {
                    // GetSubFolderList already recurses when given AllDirectories, so one call
                    // returns every non-hidden descendant of this folder.
                    List<string> subroots = GetSubFolderList(s, searchOption);


                    foreach (var s2 in subroots)
                    {
                        if (!roots.Contains(s2.Trim()))
                            roots.Add(s2.Trim());
                    }
                }
            }



            //遍历查找 roots下那些ext类型的文件并加入videosPathList

            List<string> VideosPathList = new List<string>();

            foreach (string root in roots)
            {


                // Each root is read only at its own level, because its subfolders are already
                // separate entries in roots.
                List<string> getList = GetFiles(root, ext);

                if (getList.Count > 0)
                {
                    VideosPathList.AddRange(getList);
                }
            }
            return VideosPathList;

        }

        /// <summary>
        /// 获取当前文件夹以及所有子文件夹
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        internal static List<string> GetAllSubFolderListWithSelf(string folderPath)
        {
            // The folder itself comes first even when it does not exist; the subfolder list is
            // then empty.
            List<string> list = new List<string>() { folderPath };

            var curResult = GetSubFolderList(folderPath, SearchOption.AllDirectories);

            if (curResult.Count > 0)
            {
                list.AddRange(curResult);
            }


            return list;
        }

        /// <summary>
        ///  包含子文件夹 获取一个文件夹下的所有文件夹
        /// </summary>
        /// <param name="folderPath">文件夹路径</param>
        /// <returns></returns>
        internal static List<string> GetSubFolderList(string folderPath, SearchOption searchOption)
        {
            List<string> List = new List<string>();
            // An exception at this level, such as denied access, ends this level's loop and
            // returns the folders gathered so far; deeper levels catch their own errors.
            try
            {
                if (System.IO.Directory.Exists(folderPath))
                {
                    string[] folders = System.IO.Directory.GetDirectories(folderPath);
                    if (folders != null)//如果某文件夹下没有子文件夹则为 null
                    {
                        if (folders.Length > 0)
                        {

                            foreach (var item in folders)
                            {
                                DirectoryInfo directoryInfo = new DirectoryInfo(item);
                                // A hidden folder is skipped together with everything under it;
                                // the recycle-bin test looks at the parent path in upper case, so
                                // every child of a folder whose path contains $RECYCLE.BIN is
                                // skipped.
                                if (!directoryInfo.Attributes.HasFlag(FileAttributes.Hidden)
                                   && !folderPath.ToUpper().Contains("$RECYCLE.BIN"))
                                {
                                    List.Add(item);

                                    // Descendants are added right after their parent, so the list
                                    // is in depth-first order.
                                    if (searchOption == SearchOption.AllDirectories)
                                    {
                                        var itemSubFolders = GetSubFolderList(item, searchOption);

                                        if (itemSubFolders.Count > 0)
                                        {
                                            List.AddRange(itemSubFolders);// 得到的子文件夹列表添加到List
                                        }
                                    }

                                }
                            }
                        }

                    }

                }
            }
            catch { }
            return List;
        }


        #endregion


        #region Files
        /// <summary>
        /// 获取文件夹下某类型的所有文件
        /// </summary>
        /// <param name="folderPath">所要查询的文件夹</param>
        /// 
        /// <param name="searchOption">
        /// Type:System.IO.SearchOption
        /// 
        /// SearchOption.TopDirectoryOnly 只查询当前文件夹
        /// SearchOption.AllDirectories 查询当前以及所有子文件夹 </param>
        /// 
        /// <param name="ext"></param>
        /// 
        /// <returns></returns>
        internal static List<string> GetFiles(string folderPath, SearchOption searchOption, params string[] ext)
        {
            //查询当前以及所有子文件夹

            List<string> List = new List<string>();
            List<string> roots = new List<string>();


            if (searchOption == SearchOption.AllDirectories)
            {
                // With AllDirectories the folder and each non-hidden subfolder become roots;
                // otherwise only the folder itself is read.
                roots = GetAllSubFolderListWithSelf(folderPath);
            }
            else
            {
                roots.Add(folderPath);
            }

            foreach (string root in roots)
            {


                List<string> getList = GetFiles(root, ext);

                if (getList.Count > 0)
                {
                    List.AddRange(getList);
                }
            }



            return List;
        }



        /// <summary>
        /// 获取文件夹下ext类型的文件
        /// 筛选文件夹下指定后缀名的文件列表
        /// </summary>
        /// <param name="folderPath">文件夹路径</param>
        /// <param name="ext">不带点的后缀字符串或者不数组如：Search台词 bmp,jpg,png,gif 等</param>
        /// <returns></returns>
        internal static List<string> GetFiles(string folderPath, params string[] ext)
        {
            // Extensions are lowercased and stripped of every dot, so ".MP4", "mp4" and "Mp4" all
            // become "mp4".
            var extList = ext.ToList();

            for (var i = 0; i < extList.Count; i++)
            {
                extList[i] = extList[i].ToLower().Replace(".", "");
            }


            List<string> List = new List<string>();

            var FileList = GetFiles(folderPath);



            if (FileList.Count > 0)
            {
                //遍历目前文件夹下后缀名是ext下的文件

                foreach (var item in FileList)
                {
                    // Only the last extension is compared: "clip.tar.gz" yields "gz", while a
                    // requested "tar.gz" becomes "targz" and never matches.
                    if (extList.Any(i => i.Equals(Path.GetExtension(item).ToLower().Replace(".", ""))))
                    {
                        List.Add(item);
                    }
                }
            }
            else
            {
                // An empty or unreadable folder returns the empty listing at once.
                return FileList;
            }


            return List;
        }



        /// <summary>
        /// 获取当前文件夹下文件
        /// </summary>
        /// <param name="folderPath">文件夹路径</param>
        /// <returns></returns>
        internal static List<string> GetFiles(string folderPath)
        {

            // Lists only files directly in the folder; a missing folder, a bad path or denied
            // access gives an empty list instead of an exception.
            try
            {
                string[] Files_Astring = System.IO.Directory.GetFiles(folderPath);
                List<string> Files_List = Files_Astring?.ToList() ?? new List<string>();

                return Files_List;
            }
            catch (Exception)
            {

            }
            return new List<string>();
        }
        #endregion



        /// <summary>
        /// Returns true both for a folder with no entries and for one that cannot be read, because
        /// any exception falls through to true.
        /// </summary>
        internal static bool IsEmptyDirectory(string folderPath)
        {
            try
            {
                if (System.IO.Directory.GetDirectories(folderPath).Any()) return false;

                if (System.IO.Directory.GetFiles(folderPath).Any()) return false;
            }
            catch { }
            return true;
        }


        /// <summary>
        /// Copies sourceFolder as a new folder named after it inside destFolder, so copying C:\a\b
        /// into D:\x yields D:\x\b. It stops and returns false at the first failure, leaving
        /// already copied items in place.
        /// </summary>
        public static bool CopyDirectory(string sourceFolder, string destFolder)
        {
            try
            {
                // If sourceFolder ends with a separator the name is empty, and its contents go
                // straight into destFolder.
                var folderName = Path.GetFileName(sourceFolder);

                var folderPath = Path.Combine(destFolder, folderName);


                var files = System.IO.Directory.GetFileSystemEntries(sourceFolder);


                foreach (string file in files)
                {
                    // Check it is Folder
                    if (System.IO.Directory.Exists(file))
                    {
                        var destFile = Path.Combine(folderPath, Path.GetFileName(file));
                        // Create Folder to Checkst Folder Exits

                        if (!System.IO.Directory.Exists(destFile))
                            System.IO.Directory.CreateDirectory(destFile);

                        // The recursive call passes folderPath as its destination, so the
                        // subfolder is recreated under folderPath with its own name.
                        if (!CopyDirectory(file, folderPath))
                            return false;
                    }
                    // -----Copy Files
                    else
                    {
                        var destFile = Path.Combine(folderPath, Path.GetFileName(file));
                        // The target folder is created only when a file is copied or a subfolder
                        // is created, so an empty source folder produces nothing.
                        if (!System.IO.Directory.Exists(folderPath))
                            System.IO.Directory.CreateDirectory(folderPath);

                        // Copy does not overwrite, so an existing target file throws and the
                        // method returns false.
                        System.IO.File.Copy(file, destFile);
                    }
                }

                return true;
            }
            catch { return false; }
        }

    }


    /// <summary>
    /// Wraps single-file delete and write so that failures become a false result, optionally shown
    /// to the user.
    /// </summary>
    public class File
    {
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="path"></param>
        public static bool TryDelete(string path, bool isShowExceptionMsg = false)
        {
            try
            {
                // Delete does not throw for a file that is missing from an existing folder, so
                // that case still returns true.
                System.IO.File.Delete(path);
                return true;
            }
            catch (Exception ex)
            {
                // Without the flag a failure is silent apart from the false return.
                if (isShowExceptionMsg)
                {
                    MessageBox.Show(ex.Message);
                }

                return false;
            }
        }

        public static bool TryWrite(string path, string content, bool isShowExceptionMsg = false)
        {
            try
            {
                // WriteAllText creates the file or replaces its whole content.
                System.IO.File.WriteAllText(path, content);
                return true;
            }
            catch (Exception ex)
            {
                if (isShowExceptionMsg)
                {
                    MessageBox.Show(ex.Message);
                }

                return false;
            }
        }
    }
}
