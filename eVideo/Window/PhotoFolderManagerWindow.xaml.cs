/*
 * Keeps the list of photo folders the user manages, removes folders along with their database rows
 * and per-folder index files, and scans folders into the photo database. The constructor loads the
 * list for the Photo media type and binds it to the grid, and every handler edits that same
 * ObservableCollection; closing the window writes it back through FolderManager. Scanning walks
 * each enabled folder with a ScanClient and inserts only files whose path is not yet stored,
 * optionally grouping them into albums by parent directory. Checking walks the stored rows of the
 * selected folders, deletes rows whose file is gone or unreadable, and refreshes rows whose write
 * time changed.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Helper;
using HandyControl.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace eVideo.Window
{
    /// <summary>
    /// PhotoFolderManagerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PhotoFolderManagerWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// Fixed to Photo, and used both to load and save the folder list and to resolve every
        /// index file or folder path in this window.
        /// </summary>
        private MediaType MediaType { get; set; } = MediaType.Photo;
        public PhotoFolderManagerWindow()
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
            Title = "照片目录管理";
            // A null result falls back to an empty collection so later Any, Add and Remove calls
            // need no null check; the grid shows this same instance, so edits to it appear in the
            // grid.
            Folders = FolderManager.GetFolderManagerItems(MediaType) ?? new ObservableCollection<FolderManagerItem>();
            UIDataGrid.ItemsSource = Folders;
        }

        public ObservableCollection<FolderManagerItem> Folders { get; set; }


        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Saving runs before the base class raises Closing, so the list is written on every
            // close attempt, even one a Closing handler cancels.
            Save();
            base.OnClosing(e);
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (DialogHelper.ShowFolderDialog(out string path, "选择文件夹", ""))
            {
                // Exact string comparison of FolderPath against the chosen path.
                if (Folders.Any(i => i.FolderPath == path))
                {
                    HandyControl.Controls.MessageBox.Info("该目录已存在！");
                    return;
                }
                // DirName takes the drive root and FolderName the last segment, so "D:\Pics\Trip"
                // gives "D:\" and "Trip"; new entries start enabled.
                Folders.Add(new FolderManagerItem()
                {
                    DirName = Path.GetPathRoot(path),
                    FolderName = new DirectoryInfo(path).Name,
                    FolderPath = path,
                    IsEnable = true
                });
            }
        }

        private async void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItems?.Count == 0)
            {
                return;
            }
            var result = HandyControl.Controls.MessageBox.Show("确定要删除选中的目录吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            // When the config does not ask, database rows are always deleted; when it does, the
            // user's answer decides.
            var isDb = false;
            if (GlobalData.Config.IsAskDeleteFolderWithDb)
            {
                if (HandyControl.Controls.MessageBox.Show("是否同时删除数据库？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    isDb = true;
                }
            }
            else
            {
                isDb = true;
            }

            // This query is lazy and reads the grid selection when it is enumerated, so the
            // database deletion below must run before the loop further down removes the selected
            // entries from Folders.
            var folderList = UIDataGrid.SelectedItems.Cast<FolderManagerItem>().Select(i => i.FolderPath);
            if (isDb)
            {
                //正在处理中
                await UserControl.Dialog.ShowWaitDialogAsync(() =>
                 {
                     PhotoDb.TranInvoke(() =>
                     {
                         foreach (var item in folderList)
                         {
                             // Each photo whose Folder equals the entry's path is deleted; all
                             // selected folders are handled inside one TranInvoke call.
                             PhotoDb.ForEach(PhotoDb.GetQueryable().Where(i => i.Folder == item), photo =>
                             {
                                 PhotoDb.Delete(photo);
                             }, 300, null);
                         }
                     });

                 }, this, "正在清理数据库，请稍后！");
            }


            // Removing an entry from the bound collection also drops it from the grid selection,
            // so SelectedItem moves to the next selected entry until none is left.
            while (UIDataGrid.SelectedItem is FolderManagerItem model)
            {
                try
                {
                    // A failure to delete the folder's index file is swallowed so the entry is
                    // still removed from the list.
                    File.Delete(AppPathInfo.GetFolderIndexEdbPath(MediaType, model.FolderPath));
                }
                catch { }

                Folders.Remove(model);
            }
            HandyControl.Controls.MessageBox.Success("已将该目录内容从数据库移除，请手动刷新库页面！");
        }
        public void Save()
        {
            FolderManager.SaveFolderManagerItems(MediaType, Folders);
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            var result = HandyControl.Controls.MessageBox.Show("索引可以过滤未发生变动的文件夹加快扫描速度，确定删除索引吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            try
            {
                // Deletes the whole photo index folder recursively; any exception, such as a
                // missing folder, is shown instead of being thrown.
                Directory.Delete(AppPathInfo.GetMediaFolderIndexFolderPath(MediaType), true);
                HandyControl.Controls.MessageBox.Success("已将全部索引重置！");
            }
            catch (Exception ex)
            {
                HandyControl.Controls.MessageBox.Error("删除失败\n" + ex.Message);
            }

        }
        private void UIMenuClearDir_Click(object sender, RoutedEventArgs e)
        {
            var result = HandyControl.Controls.MessageBox.Show("确定要清空所有目录吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.None);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            // Clears only the in-memory list; database rows and index files are left as they are,
            // and the empty list is saved when the window closes.
            Folders.Clear();
        }
        /// <summary>
        /// Deletes the index file of each selected folder so that later scans do not treat the
        /// folder as unchanged; failures per folder are ignored.
        /// </summary>
        private void UIResetIndex_Click(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItem == null)
            {
                return;
            }
            foreach (var item in UIDataGrid.SelectedItems)
            {
                FolderManagerItem model = item as FolderManagerItem;
                try
                {
                    File.Delete(AppPathInfo.GetFolderIndexEdbPath(MediaType, model.FolderPath));
                }
                catch { }
            }
            HandyControl.Controls.MessageBox.Success("已将选择的目录索引重置！");
        }

        /// <summary>
        /// Sets IsEnable on every selected entry; ScanFolder skips entries with IsEnable false.
        /// </summary>
        private void Button_Click_EnableT(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItem == null)
            {
                return;
            }
            foreach (var item in UIDataGrid.SelectedItems)
            {
                (item as FolderManagerItem).IsEnable = true;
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
                (item as FolderManagerItem).IsEnable = false;
            }
        }

        private void UIBeginScanBtn_Click_1(object sender, RoutedEventArgs e)
        {
            if (Folders == null || !Folders.Any())
            {
                HandyControl.Controls.MessageBox.Info("请选择需要扫描的目录。");
                return;
            }
            // ToList gives ScanFolder a snapshot, so later edits to Folders do not change the set
            // being scanned.
            ScanFolder(Folders.ToList());
        }

        private void UIBeginScanSelectedCommand_Click(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItems == null || UIDataGrid.SelectedItems.Count <= 0)
            {
                HandyControl.Controls.MessageBox.Info("请选择需要扫描的目录。");
                return;
            }
            ScanFolder(UIDataGrid.SelectedItems.Cast<FolderManagerItem>().ToList());
        }
        private void BeginScanInvalidCommand_Click(object sender, RoutedEventArgs e)
        {
            if (UIDataGrid.SelectedItems == null || UIDataGrid.SelectedItems.Count <= 0)
            {
                HandyControl.Controls.MessageBox.Info("请选择需要扫描的目录。");
                return;
            }
            // Check works on the selected entries only.
            Check(UIDataGrid.SelectedItems.Cast<FolderManagerItem>().ToList());
        }
        /// <summary>
        /// 扫描目录
        /// </summary>
        /// <param name="folders"></param>
        private void ScanFolder(IList<FolderManagerItem> folders)
        {
            if (folders == null || !folders.Any())
            {
                HandyControl.Controls.MessageBox.Info("请选择需要扫描的目录。");
                return;
            }

            // Album cache for the folder being scanned; it is cleared at the start of each folder.
            var albumList = new List<PhotoAlbum>();

            UserControl.Dialog.ShowCancelDialog((cancel, title) =>
            {
                title.SetTitle("正在获取文件列表，请稍后！");
                title.SetTitle("正在加载目录！");
                // At least one entry must be enabled, otherwise the dialog body stops after the
                // message.
                if (folders?.Any(i => i.IsEnable) != true)
                {
                    HandyControl.Controls.MessageBox.Info("请添加或启用目录后进行扫描！");
                    return;
                }
                if (folders != null && folders.Count > 0)
                {
                    // One option object is shared by all folders; its callback is reassigned per
                    // folder below so it captures that folder's entry.
                    var option = new ScanClientOption(MediaType.Photo, ScanMode.File, null, GlobalConstValue.PhotoExtend, cancel);
                    PhotoDb.TranInvoke(() =>
                    {
                        foreach (var item in folders)
                        {

                            albumList.Clear();
                            if (cancel.IsCancellationRequested)
                            {
                                return;
                            }
                            if (!item.IsEnable) continue;

                            option.ScanedContinueWithAction = (file) =>
                            {
                                // Files whose path is already stored are skipped, so a rescan adds
                                // only new files.
                                if (!PhotoDb.GetQueryable().Any(i => i.Path.Equals(file)))
                                {
                                    Photo convModel = PhotoCenter.GetPhotoByFile(file);
                                    if (convModel != null)
                                    {
                                        PhotoAlbum album = null;
                                        //创建Album
                                        if (item.IsCreateAlbum)
                                        {
                                            var parentPath = Path.GetDirectoryName(file);
                                            var folderName = Path.GetFileName(parentPath);
                                            // Album lookup goes from the cache to the database to
                                            // a new row; for "D:\Pics\Trip\a.jpg" the key is
                                            // "D:\Pics\Trip" and a new album is titled "Trip".
                                            album = albumList.FirstOrDefault(i => i.Folder == parentPath);
                                            if (album == null)
                                            {
                                                album = PhotoDb.ORM.Queryable<PhotoAlbum>().First(i => i.Folder.Equals(parentPath));
                                                if (album == null)
                                                {
                                                    album = new PhotoAlbum()
                                                    {
                                                        Title = folderName,
                                                        Guid = Guid.NewGuid().ToString("N"),
                                                        CreationDate = DateTime.Now.ToString("yyyy-MM-dd"),
                                                        Folder = parentPath,
                                                    };
                                                    // Inserted at once so a later lookup by folder finds
                                                    // this album; the "N" format gives 32 hex digits
                                                    // with no hyphens.
                                                    PhotoDb.ORM.Insertable(album).ExecuteCommand();
                                                }
                                                albumList.Add(album);
                                            }
                                        }
                                        title.SetTitle("正在加载：" + convModel.Title);
                                        convModel.IsPrivate = item.IsPrivate;
                                        // Folder is the managed folder path, not the file's parent
                                        // directory; removal and Check match rows on this value.
                                        convModel.Folder = item.FolderPath;
                                        if (album != null)
                                        {
                                            convModel.Album.Add(album.Guid);
                                        }
                                        PhotoDb.Insert(convModel);
                                    }
                                }
                            };

                            var client = new ScanClient(option);
                            // Wait blocks until this folder is scanned, so folders are processed
                            // one after another and each client is disposed before the next
                            // starts.
                            client.Star(new string[] { item.FolderPath }).Wait();
                            client.Dispose();
                        }

                    });


                }
                // Reached after the transaction ends; a cancelled scan still keeps rows inserted
                // before cancellation.
                if (cancel.IsCancellationRequested)
                {
                    HandyControl.Controls.MessageBox.Info("扫描已取消！");
                    return;
                }
                HandyControl.Controls.MessageBox.Success("扫描完成，手动刷新页面后查看！");
            }, this);
        }
        /// <summary>
        /// 检查扫描目录
        /// </summary>
        /// <param name="folders"></param>
        private void Check(IList<FolderManagerItem> folders)
        {
            if (folders == null || !folders.Any())
            {
                HandyControl.Controls.MessageBox.Info("请选择需要扫描的目录。");
                return;
            }
            UserControl.Dialog.ShowCancelDialog((cancel, control) =>
            {
                var invalidCount = 0;
                var updataCount = 0;
                if (folders != null && folders.Count > 0)
                {
                    var invalidList = new List<Photo>();
                    // Materialised list of paths that the query matches against each row's Folder.
                    var folderPaths = folders.Select(i => i.FolderPath).ToList();
                    PhotoDb.TranInvoke(() =>
                    {
                        PhotoDb.ForEach(PhotoDb.GetQueryable().Where(i => folderPaths.Contains(i.Folder)), item =>
                        {
                            control.SetTitle("正在检查：" + item.Title);
                            // Once cancelled, each remaining callback returns at once; the token
                            // is also handed to ForEach.
                            if (cancel.IsCancellationRequested)
                            {
                                return;
                            }
                            if (!File.Exists(item.Path))
                            {
                                invalidList.Add(item);
                                return;
                            }
                            try
                            {
                                //验证修改时间是否变更
                                if (new FileInfo(item.Path).LastWriteTime.ToString("s") != item.LastWriteTime.ToString("s"))
                                {
                                    PhotoDb.UpdateReGetFileInfo(item);
                                    updataCount++;
                                }
                            }
                            catch
                            {
                                // A row whose file info cannot be read is treated like a missing
                                // file and removed.
                                invalidList.Add(item);
                            }
                        }, 300, cancel);



                        // Invalid rows are only collected during the walk and deleted after
                        // ForEach ends, inside the same TranInvoke call.
                        foreach (var item in invalidList)
                        {
                            control.SetTitle("正在清理：" + item.Title);
                            if (cancel.IsCancellationRequested)
                            {
                                return;
                            }
                            invalidCount++;
                            PhotoDb.Delete(item);
                        }
                    });
                    // invalidCount counts only rows actually deleted, so after a cancel it can be
                    // lower than the number collected.
                    HandyControl.Controls.MessageBox.Success("清理了 " + invalidCount + " 个失效文件！\n" + "更新了 " + updataCount + " 个文件信息！");
                }
            }, this);

        }
    }
}
