/*
 * Walks folder trees on background tasks and hands each matching file or subfolder path to a
 * caller-supplied action. ScanClientOption carries the mode, extension filter, callbacks and
 * cancellation source; Star seeds a shared folder queue and loops, and Queue moves folders from it
 * onto Task.Run workers while fewer than MaxTask are running. In File mode a worker queues its
 * immediate subfolders and reports matching files; in Folder mode it reports each non-empty
 * immediate subfolder and queues nothing. With IsSaveIndex set, each folder's last write time is
 * checked against a LiteDB index so unchanged folders are not reported again. The running-task
 * count is static, so the limit is shared by every ScanClient.
 */
using eVideo.Tools.Helper;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.Server.LiteDb;
using LiteDB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace eVideo.MediaCenter
{
    public class ScanClientOption
    {
        /// <summary>
        /// 整体扫描
        /// </summary>
        /// <param name="mediaTypeToDbIndex"></param>
        /// <param name="scanMode"></param>
        /// <param name="scanedContinueWithAction"></param> 
        /// <param name="fileExtension">Scan匹配的扩展,为Null时扩展所有文件</param>
        /// <param name="cancellation"></param>
        public ScanClientOption(MediaType mediaTypeToDbIndex, ScanMode scanMode, Action<string> scanedContinueWithAction, string[] fileExtension = null, CancellationTokenSource cancellation = null)
        {
            // Only this constructor takes a MediaType, which Star needs to open the index
            // database, so only it turns indexing on.
            IsSaveIndex = true;
            MediaType = mediaTypeToDbIndex;
            ScanMode = scanMode;
            ScanedContinueWithAction = scanedContinueWithAction;
            FileExtension = fileExtension;
            CancellationToken = cancellation;
        }

        /// <summary>
        /// 局部扫描
        /// </summary>
        /// <param name="scanMode"></param>
        /// <param name="scanedContinueWithAction"></param>
        /// <param name="fileExtension">Scan匹配的扩展,为Null时扩展所有文件</param>
        /// <param name="cancellation"></param>
        public ScanClientOption(ScanMode scanMode, Action<string> scanedContinueWithAction, string[] fileExtension = null, CancellationTokenSource cancellation = null)
        {
            // MediaType keeps its default here, since no index database is opened.
            IsSaveIndex = false;
            ScanMode = scanMode;
            ScanedContinueWithAction = scanedContinueWithAction;
            FileExtension = fileExtension;
            CancellationToken = cancellation;
        }

        /// <summary>
        /// 局部扫描
        /// </summary>
        /// <param name="scanMode"></param>
        /// <param name="scanedContinueWithAction"></param>
        /// <param name="cancellation"></param>
        public ScanClientOption(ScanMode scanMode, Action<string> scanedContinueWithAction, CancellationTokenSource cancellation = null)
        {
            IsSaveIndex = false;
            ScanMode = scanMode;
            ScanedContinueWithAction = scanedContinueWithAction;
            // A null filter lets every file pass, because the extension check falls back to true.
            FileExtension = null;
            CancellationToken = cancellation;
        }

        public bool IsSaveIndex { get; set; }

        /// <summary>
        /// Called with each matching file (File mode) or non-empty subfolder (Folder mode) on
        /// worker threads, so up to MaxTask calls can run at once.
        /// </summary>
        public Action<string> ScanedContinueWithAction { get; set; }
        /// <summary>
        /// Only File mode calls this, once per folder and before its index check, so it fires even
        /// for unchanged folders.
        /// </summary>
        public Action<string> ScanedFileModeWithFolderAction { get; set; }

        public MediaType MediaType { get; }
        public ScanMode ScanMode { get; }
        public CancellationTokenSource CancellationToken { get; }
        public String[] FileExtension { get; }
    }

    public class ScanClient : IDisposable
    {
        /// <summary>
        /// Shared ceiling on concurrent worker tasks across all instances; Queue compares it with
        /// CurrentTaskCount.
        /// </summary>
        public static int MaxTask { get; set; } = 5;
        /// <summary>
        /// Raised in Queue before a worker starts and lowered on every exit path of a worker,
        /// including the catch blocks in Queue.
        /// </summary>
        public static int CurrentTaskCount { get; private set; } = 0;
        public ScanClientOption ScanClientOption { get; private set; }
        private static readonly object _locker_CurrentTaskCount = new object();

        /// <summary>
        /// Set in Star when indexing is enabled and closed in Dispose.
        /// </summary>
        private LiteDatabase IndexDb { get; set; }

        /// <summary>
        /// Pending folders, guarded by _locker_Folders because File-mode workers append subfolders
        /// while Star's loop removes entries.
        /// </summary>
        private List<String> Folders { get; } = new();
        /// <summary>
        /// Holds top folders that do not exist and, in File mode, folders whose recorded write time
        /// differed; Folder mode adds none.
        /// </summary>
        public List<String> ChangedFolders { get; } = new();

        private readonly object _locker_ChangedFolders = new object();
        private readonly object _locker_Folders = new object();

        public ScanClient(ScanClientOption scanClientOption)
        {
            ScanClientOption = scanClientOption;

        }
        /// <summary>
        /// Does all the work before returning, so the returned task is already complete and a
        /// caller's Wait returns at once.
        /// </summary>
        public Task Star(string[] topFolders)
        {
            if (ScanClientOption.CancellationToken.IsCancellationRequested)
                return Task.CompletedTask;

            foreach (var folder in topFolders)
            {
                if (ScanClientOption.CancellationToken.IsCancellationRequested)
                    return Task.CompletedTask;

                if (ScanClientOption.IsSaveIndex)
                    IndexDb = FolderIndexDb.GetDbInstance(ScanClientOption.MediaType, folder);

                // A missing top folder is not queued but is still listed in ChangedFolders.
                if (Directory.Exists(folder))
                    Folders.Add(folder);
                else
                    lock (_locker_ChangedFolders)
                        ChangedFolders.Add(folder);

            }

            // Keeps looping while workers run, because a File-mode worker may still add subfolders
            // to the queue.
            while (CurrentTaskCount > 0 || Folders.Count > 0)
            {
                if (ScanClientOption.CancellationToken?.IsCancellationRequested ?? false)
                {
                    // On cancellation the pending queue is dropped; the loop then only waits for
                    // running workers to finish.
                    lock (_locker_Folders)
                        Folders.Clear();
                }
                if (Folders.Count > 0)
                    Queue();
            }


            return Task.CompletedTask;
        }

        private void Queue()
        {
            // At the limit nothing happens, and Star's loop simply calls again.
            if (CurrentTaskCount < MaxTask)
            {
                var path = "";
                lock (_locker_Folders)
                {
                    // Takes the oldest entry, so folders are processed in the order they were
                    // queued.
                    path = Folders.FirstOrDefault();
                    Folders.RemoveAt(0);
                }

                // A folder removed since it was queued is dropped without starting a worker.
                if (!Directory.Exists(path))
                    return;

                // Counted before Task.Run so Star's loop cannot see zero running tasks and an
                // empty queue while this folder is still pending.
                lock (_locker_CurrentTaskCount)
                    CurrentTaskCount++;



                switch (ScanClientOption.ScanMode)
                {
                    case ScanMode.File:
                        // The catch lowers the count if the scan throws, so Star's loop can still
                        // end; normal paths lower it themselves.
                        Task.Run(() => { try { BeginScanFile(path); } catch { lock (_locker_CurrentTaskCount) CurrentTaskCount--; } });
                        break;

                    case ScanMode.Folder:
                        Task.Run(() => { try { BeginScanFolder(path); } catch { lock (_locker_CurrentTaskCount) CurrentTaskCount--; } });
                        break;
                }
            }
        }

        private void BeginScanFile(string folderPath)
        {
            //检验路径中的特殊字符
            folderPath = Path.GetFullPath(folderPath);

            ScanClientOption.ScanedFileModeWithFolderAction?.Invoke(folderPath);
            lock (_locker_Folders)
            {
                // Subfolders are queued before the index check, so the children of an unchanged
                // folder are still walked.
                var subFolders = Tools.Helper.IO.Directory.GetSubFolderList(folderPath, SearchOption.TopDirectoryOnly);
                if (subFolders.Count > 0)
                    Folders.AddRange(subFolders);
            }

            if (ScanClientOption.IsSaveIndex)
            {
                var dirInfo = new DirectoryInfo(folderPath);

                // The "s" format keeps whole seconds, and the index compares these strings
                // exactly.
                var directoryInfoTimeString = dirInfo.LastWriteTime.ToString("s");

                var indexCollection = IndexDb.GetCollection<FolderScanIndex>();
                var indexFolder = indexCollection
                    .Query()
                    .Where(i => i.FolderPath == folderPath)
                    .FirstOrDefault() ?? new FolderScanIndex() { FolderPath = folderPath };

                // A differing string means the folder is new to the index or modified: the record
                // is updated and the folder listed as changed. An equal string ends the worker
                // without reading its files.
                if (indexFolder.LastWriteTime != directoryInfoTimeString)
                {
                    indexFolder.LastWriteTime = directoryInfoTimeString;
                    indexCollection.Upsert(indexFolder);
                    lock (_locker_ChangedFolders)
                        ChangedFolders.Add(indexFolder.FolderPath);
                }
                else
                {
                    lock (_locker_CurrentTaskCount)
                        CurrentTaskCount--;
                    return;
                }
            }

            var files = Tools.Helper.IO.Directory.GetFiles(folderPath);
            if (files?.Count > 0)
            {
                foreach (var file in files)
                {
                    if (ScanClientOption.CancellationToken?.IsCancellationRequested ?? false)
                        break;

                    // Both sides are lowercased with dots removed, so an entry ".Epub" matches a
                    // file "a.EPUB" since each reduces to "epub".
                    var condition = ScanClientOption.FileExtension?.Any(i => i.ToLower().Replace(".", "")
                        .Equals(Path.GetExtension(file).ToLower().Replace(".", ""))) ?? true;

                    if (!condition)
                        continue;

                    // Runs synchronously on this worker, so the next file waits until the action
                    // returns.
                    ScanClientOption.ScanedContinueWithAction.Invoke(file);
                }
            }

            lock (_locker_CurrentTaskCount)
                CurrentTaskCount--;
        }

        private void BeginScanFolder(string folderPath)
        {
            //检验路径中的特殊字符
            folderPath = Path.GetFullPath(folderPath);

            // Folder mode checks only this folder's own write time before reporting its
            // subfolders.
            var dirInfo = new DirectoryInfo(folderPath);
            if (ScanClientOption.IsSaveIndex)
            {
                var directoryInfoTimeString = dirInfo.LastWriteTime.ToString("s");

                var indexCollection = IndexDb.GetCollection<FolderScanIndex>();
                var indexFolder = indexCollection
                    .Query()
                    .Where(i => i.FolderPath == folderPath)
                    .FirstOrDefault() ?? new FolderScanIndex() { FolderPath = folderPath };
                // Unlike File mode, a changed folder here is updated in the index but not added to
                // ChangedFolders.
                if (indexFolder.LastWriteTime != directoryInfoTimeString)
                {
                    indexFolder.LastWriteTime = directoryInfoTimeString;
                    indexCollection.Upsert(indexFolder);
                }
                else
                {
                    lock (_locker_CurrentTaskCount)
                        CurrentTaskCount--;
                    return;
                }
            }

            // Subfolders are reported, not queued, so each queued folder is scanned one level
            // deep.
            var subFolders = Tools.Helper.IO.Directory.GetSubFolderList(folderPath, SearchOption.TopDirectoryOnly);
            if (subFolders?.Count > 0)
            {
                foreach (var item in subFolders)
                {
                    if (ScanClientOption.CancellationToken?.IsCancellationRequested ?? false)
                        break;

                    // Empty subfolders are skipped and never reach the action.
                    if (Tools.Helper.IO.Directory.IsEmptyDirectory(item))
                        continue;

                    ScanClientOption.ScanedContinueWithAction(item);
                }
            }

            lock (_locker_CurrentTaskCount)
                CurrentTaskCount--;

        }

        public void Dispose()
        {
            // Closes the index database opened in Star; ScanBook wraps each client in a using so
            // this runs after every folder.
            IndexDb?.Dispose();
        }

    }
}
