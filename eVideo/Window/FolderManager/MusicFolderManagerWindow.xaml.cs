/*
 * Lets the user keep the list of music folders shown in UIDataGrid, scan them into MusicDb and
 * prune stale records. Folders is loaded from FolderManager when the window opens and written back
 * by Save when it closes, so every add, remove or enable change in between lives only in memory.
 * Scanning and checking run inside HandyControl cancel dialogs, read the grid's current selection
 * or the whole list, and push new Music rows and counts into the shared view models. Each folder
 * also has an index file under AppPathInfo; deleting it makes that folder's next scan start
 * afresh.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Comparer;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using eVideo.UserControl.Dialogs.Controls;
using eVideo.ViewModel;
using HandyControl.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Window
{
    /// <summary>
    /// MusicFolderManagerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MusicFolderManagerWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// Fixed to Music; it selects both the stored folder list and the index file paths used
        /// below.
        /// </summary>
        private MediaType MediaType { get; set; } = MediaType.Music;
        public MusicFolderManagerWindow()
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
            Title = "音乐目录管理";
            // Falls back to an empty collection so Any, Add and Remove later never run on null.
            Folders = FolderManager.GetFolderManagerItems(MediaType) ?? new ObservableCollection<FolderManagerItem>();
            UIDataGrid.ItemsSource = Folders;
        }

        public ObservableCollection<FolderManagerItem> Folders { get; set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Folder edits reach storage through Save, which runs here before the window closes.
            Save();
            base.OnClosing(e);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (DialogHelper.ShowFolderDialog(out string path, "选择文件夹", ""))
            {
                // Exact string equality, so "D:\Music" and "D:\Music\" count as two different
                // entries.
                if (Folders.Any(i => i.FolderPath == path))
                {
                    HandyControl.Controls.MessageBox.Info("该目录已存在！");
                    return;
                }
                // For "D:\Music\Pop" this gives DirName "D:\" and FolderName "Pop".
                Folders.Add(new FolderManagerItem()
                {
                    DirName = Path.GetPathRoot(path),
                    FolderName = new DirectoryInfo(path).Name,
                    FolderPath = path,
                    IsEnable = true,
                });
            }
        }

        private async void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItems?.Count == 0)
            {
                return;
            }
            if (HandyControl.Controls.MessageBox.Show("确定要删除选中的目录吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }
            bool clearDb = false;
            // When the config does not ask, database rows for the removed folders are always
            // deleted.
            if (GlobalData.Config.IsAskDeleteFolderWithDb)
            {
                if (HandyControl.Controls.MessageBox.Show("是否同时删除数据库？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    clearDb = true;
                }
            }
            else
            {
                clearDb = true;
            }
            // Deferred query over the live selection; it is enumerated inside the wait dialog,
            // before the loop below removes the selected rows.
            var folderList = UIDataGrid.SelectedItems.Cast<FolderManagerItem>().Select(i => i.FolderPath);
            if (clearDb)
            {
                await UserControl.Dialog.ShowWaitDialogAsync(() =>
                {
                    // One transaction covers the deletes for all selected folders together.
                    MusicDb.TranInvoke(() =>
                    {
                        foreach (var item in folderList)
                        {
                            // Removes every music row whose Folder field equals the removed folder
                            // path.
                            MusicDb.GetDeleteable().Where(i => i.Folder == item).ExecuteCommand();
                        }
                    });
                }, this, "正在清理数据库，请稍后！");
            }
            // Removing a row also drops it from the grid selection, so this loop repeats until
            // nothing is selected.
            while (UIDataGrid.SelectedItem is FolderManagerItem item)
            {
                try
                {
                    // The index file is cleared whether or not the database was; a missing or
                    // locked file is ignored so the row is still removed.
                    File.Delete(AppPathInfo.GetFolderIndexEdbPath(MediaType, item.FolderPath));
                }
                catch { }
                Folders.Remove(item);
            }
            HandyControl.Controls.MessageBox.Success("已将该目录内容从数据库移除，请手动刷新库页面！");
        }
        public void Save()
        {
            FolderManager.SaveFolderManagerItems(MediaType, Folders);
        }


        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (HandyControl.Controls.MessageBox.Show("索引可以过滤未发生变动的文件夹加快扫描速度，确定删除索引吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                try
                {
                    // Removes the whole music index directory recursively, so no folder can be
                    // skipped as unchanged on its next scan.
                    Directory.Delete(AppPathInfo.GetMediaFolderIndexFolderPath(MediaType), true);
                    HandyControl.Controls.MessageBox.Success("已将全部索引重置！");
                }
                catch (System.Exception ex)
                {
                    HandyControl.Controls.MessageBox.Error("删除失败\n" + ex.Message);
                }
            }
        }

        private void UIMenuClearDir_Click(object sender, RoutedEventArgs e)
        {
            if (HandyControl.Controls.MessageBox.Show("确定要清空所有目录吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.None) != MessageBoxResult.Yes)
            {
                return;
            }
            // Only empties the in-memory list; database rows and index files stay, and the empty
            // list is stored when the window closes.
            Folders.Clear();

        }

        private void UIResetIndex_Click(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItem == null)
            {
                return;
            }
            // Deletes the index file of each selected folder; failures are swallowed so the rest
            // are still reset.
            foreach (var item in UIDataGrid.SelectedItems)
            {
                if (item is FolderManagerItem m)
                {
                    try
                    {
                        File.Delete(AppPathInfo.GetFolderIndexEdbPath(MediaType, m.FolderPath));
                    }
                    catch { }
                }
            }
            HandyControl.Controls.MessageBox.Success("已将选择的目录索引重置！");
        }

        private void Button_Click_EnableT(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItem == null)
            {
                return;
            }
            foreach (var item in UIDataGrid.SelectedItems)
            {
                if (item is FolderManagerItem m)
                {
                    // ScanMusicFolder reads this flag and skips disabled folders; Check ignores
                    // it.
                    m.IsEnable = true;
                }
            }
        }

        private void Button_Click_EnableF(object sender, RoutedEventArgs e)
        {

            if (UIDataGrid.SelectedItem == null)
            {
                return;
            }
            foreach (var item in UIDataGrid.SelectedItems)
            {
                if (item is FolderManagerItem m)
                {
                    m.IsEnable = false;
                }
            }
        }

        private void UIBeginScanBtn_Click_1(object sender, RoutedEventArgs e)
        {
            if (Folders == null || Folders.Any() == false)
            {
                HandyControl.Controls.MessageBox.Info("请选择需要扫描的目录。");
                return;
            }
            // Passes every folder, including disabled ones, which ScanMusicFolder filters out
            // itself.
            ScanMusicFolder(Folders.ToList());

        }

        private void UIBeginScanSelectedCommand_Click(object sender, RoutedEventArgs e)
        {
            var folders = UIDataGrid.SelectedItems;
            if (folders == null || folders.Count <= 0)
            {
                HandyControl.Controls.MessageBox.Info("请选择需要扫描的目录。");
                return;
            }
            ScanMusicFolder(folders.Cast<FolderManagerItem>().ToList());

        }

        private void BeginScanInvalidCommand_Click(object sender, RoutedEventArgs e)
        {
            var folders = UIDataGrid.SelectedItems;
            if (folders == null || folders.Count <= 0)
            {
                HandyControl.Controls.MessageBox.Info("请选择需要扫描的目录。");
                return;
            }
            // Check validates existing database records under the selected folders rather than
            // looking for new files.
            Check(folders.Cast<FolderManagerItem>().ToList());

        }

        private void Button_Lyric_Click(object sender, RoutedEventArgs e)
        {
            var win = new LyricFolderManagerWindow();
            win.Owner = this;
            win.ShowDialog();
        }

        /// <summary>
        /// Collects files from enabled folders, then adds each one not yet in MusicDb as a Music
        /// row plus album and shows it in the music page; the count of successful inserts is
        /// reported at the end.
        /// </summary>
        private void ScanMusicFolder(IList<FolderManagerItem> folders)
        {
            if (folders == null || folders.Any() == false)
            {
                HandyControl.Controls.MessageBox.Info("请选择需要扫描的目录。");
                return;
            }
            UserControl.Dialog.ShowCancelDialog((cancel, control) =>
            {
                int addCount = 0;
                if (folders.Count > 0)
                {
                    List<string> scanfolder = new List<string>();
                    foreach (var item in folders)
                    {
                        if (item.IsEnable)
                        {
                            scanfolder.Add(item.FolderPath);
                        }
                    }
                    control.SetTitle("正在获取文件列表，请稍后！");
                    List<string> musicFileList = new List<string>();
                    // The callback adds each found file path to musicFileList, limited to the
                    // GlobalConstValue.MusicExtend extensions, with the dialog's cancel token
                    // passed in.
                    ScanClient videoScan = new ScanClient(new ScanClientOption(MediaType.Music, ScanMode.File, (string p) =>
                    {
                        musicFileList.Add(p);
                    }, GlobalConstValue.MusicExtend, cancel));
                    // Blocks the dialog's worker until the file list is complete, because matching
                    // below iterates it.
                    videoScan.Star(scanfolder.ToArray()).Wait();
                    videoScan.Dispose();
                    if (musicFileList.Count > 0)
                    {
                        IComparer<string> comparer = new FileNameSysComparer();
                        // Sorting fixes the insertion order; since each item is inserted at index
                        // 0, files A, B, C end up displayed as C, B, A.
                        musicFileList.Sort(comparer);
                    }
                    foreach (var file in musicFileList)
                    {
                        control.SetTitle("正在匹配：" + Path.GetFileName(file));
                        // The title is updated before the cancel check, so on cancel the dialog
                        // shows the file that was not processed.
                        if (cancel.IsCancellationRequested)
                        {
                            break;
                        }
                        // Deduplicates by exact path, so a file already stored is neither re-read
                        // nor counted.
                        if (MusicDb.GetQueryable().Any(i => i.Path == file))
                        {
                            continue;
                        }
                        try
                        {
                            var music = MusicCenter.GetMusicByFile(file);
                            MusicDb.GetInsertable(music).ExecuteCommand();
                            MusicDb.InsertAlbum(music);
                            // The page collection is bound to the UI, so it must be changed on the
                            // dispatcher thread.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ViewModelLocator.Instance.PageMusicMainPanel.PageJumpHelper.Collection.Insert(0, music);
                            });
                        }
                        catch
                        {
                            // A file that fails to read or insert is skipped and not counted in
                            // addCount.
                            continue;
                        }
                        addCount++;
                    }
                    // The count is reread from the database rather than added to, so it stays
                    // correct even after failed inserts.
                    ViewModelLocator.Instance.PageMusicMainPanel.MusicCount = MusicDb.GetMusicCount();
                    HandyControl.Controls.MessageBox.Success($"添加了 {addCount} 个新的音乐！\n");
                }
            }, this);
        }

        private void Check(IList<FolderManagerItem> folders)
        {
            if (folders == null || folders.Any() == false)
            {
                HandyControl.Controls.MessageBox.Info("请选择需要扫描的目录。");
                return;
            }
            // Waits synchronously for the player to pause before the check dialog opens.
            ViewModelLocator.Instance.PageMusicPlayer.MediaElement.Pause().GetAwaiter().GetResult();
            UserControl.Dialog.ShowCancelDialog((cancel, control) =>
            {
                int invalidCount = 0;
                int updataCount = 0;
                if (folders.Count > 0)
                {
                    List<Music> invalidList = new List<Music>();
                    // Visits every stored music row; rows outside the given folders are skipped,
                    // missing or unreadable files are queued, and changed files are refreshed in
                    // place.
                    MusicDb.ForEach((music) =>
                    {
                        // A separator is appended, so folder "D:\Music" matches "D:\Music\a.mp3"
                        // but not "D:\MusicOld\a.mp3".
                        if (!folders.Any(f => music.Path.StartsWith(f.FolderPath.TrimEnd('\\', '/') + Path.DirectorySeparatorChar)))
                        {
                            return;
                        }
                        control.SetTitle("正在检查：" + music.Title);
                        if (cancel.IsCancellationRequested)
                        {
                            // Returning only ends the current row; the token is also handed to
                            // ForEach.
                            return;
                        }
                        if (!File.Exists(music.Path))
                        {
                            invalidList.Add(music);
                            return;
                        }
                        try
                        {
                            var modTime = new FileInfo(music.Path).LastWriteTime;
                            // The "s" format compares to the second; a null LastWriteTime yields
                            // null, so that record is always treated as changed.
                            if (modTime.ToString("s") != music.LastWriteTime?.ToString("s"))
                            {
                                MusicDb.UpdateReGetFileInfo(music);
                                updataCount++;
                            }
                        }
                        catch
                        {
                            // A file that exists but whose info cannot be read is treated as
                            // invalid and queued for deletion.
                            invalidCount++;
                            invalidList.Add(music);
                        }
                    },300, cancel);
                    // Deletes queued records by ID in one transaction; on cancel the lambda
                    // returns and the rest of the queue stays.
                    PhotoDb.TranInvoke(() =>
                    {
                        foreach (var music in invalidList)
                        {
                            control.SetTitle($"正在清理：{music}");
                            if (cancel.IsCancellationRequested)
                            {
                                return;
                            }
                            invalidCount++;
                            MusicDb.GetDeleteable().Where(i => i.ID == music.ID).ExecuteCommand();
                        }
                    });
                    // The count is reread from the database after the deletes.
                    ViewModelLocator.Instance.PageMusicMainPanel.MusicCount = MusicDb.GetMusicCount();
                    HandyControl.Controls.MessageBox.Success($"清理了 {invalidCount} 个失效音乐！\n" +
                                                              $"更新了 {updataCount} 个音乐信息！");
                }
            }, this);
        }
    }
}
