/*
 * Manages the list of lyric folders. The list is loaded from MediaCenter.FolderManager when the
 * window is built, bound to UILrcFolderList, edited in place by the add and delete handlers, and
 * written back through Save. When tab 0 is selected, the delete menu instead works on a folder
 * path taken from the menu's Tag. It can also clear matching MusicDb rows and remove that folder's
 * music index file. Other buttons delete the whole music index folder, delete the music cache
 * folder, or open the cache folder.
 */
using eVideo.Data;
using eVideo.Data.Enum;
using eVideo.Data.Enum.Base;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace eVideo.Window
{
    public partial class LyricFolderManagerWindow:HandyControl.Controls.Window
    {
        /// <summary>
        /// The same collection instance is the list's ItemsSource and the argument to
        /// SaveFolderManagerItems, so Add and Remove appear in the UI at once and are exactly what
        /// gets saved.
        /// </summary>
        ObservableCollection<Data.Model.FolderManagerItem> lrcFolders;
        public LyricFolderManagerWindow()
        {
            this.InitializeComponent();
            // An empty collection replaces a null result, so the later Where, Add and Remove calls
            // always have a list to work on.
            lrcFolders = MediaCenter.FolderManager.GetFolderManagerItems(MediaType.Lyric) ?? new ObservableCollection<Data.Model.FolderManagerItem>();
            UILrcFolderList.ItemsSource = lrcFolders;
            UITabControl.SelectedIndex = 1;

        }


        private void UIEnterBtn_Click(object sender, RoutedEventArgs e)
        {
            // Saving happens before DialogResult is set, because setting DialogResult on a window
            // opened with ShowDialog closes it.
            Save();
            DialogResult=true;
            Close();
        }

        public void Save()
        {
            MediaCenter.FolderManager.SaveFolderManagerItems(MediaType.Lyric, lrcFolders);
        }

        private void UIAddBtn_Click(object sender, RoutedEventArgs e)
        {
            //新增目录
            var _lrcFolders = lrcFolders;

            if (DialogHelper.ShowFolderDialog(out string fp, "选择文件夹", ""))
            {
                 // Duplicates are found with string ==, which compares ordinally and is
                 // case-sensitive, so "D:\Lrc" and "D:\Lrc\" count as different folders.
                 if (!_lrcFolders.Where(i=>i.FolderPath== fp).Any())
                {

                    _lrcFolders.Add(new Data.Model.FolderManagerItem() { FolderPath = fp, IsEnable = true });
                }
                else
                    HandyControl.Controls.MessageBox.Info("目录已存在！");
            }
        }


        private void MenuItem_DeleteFolder_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling this first prompt returns before any change and before Save.
            if (HandyControl.Controls.MessageBox.Ask("确定要删除目录吗？") != MessageBoxResult.OK)
                return;

            if (sender is MenuItem menu)
            {
                if(UITabControl.SelectedIndex==0)
                {
                    // On tab 0 the menu's Tag holds the folder path, used both for the database
                    // filter and for the index file.
                    string folder =  (menu.Tag).ToString();
                    if(HandyControl.Controls.MessageBox.Ask("是否同时删除数据库？")== MessageBoxResult.OK)
                    {
                        // The delete runs inside a wait dialog and removes only the rows whose
                        // Folder equals the path exactly.
                        Dialog.ShowWaitDialog(() =>
                        {
                            Server.Db.MusicDb.GetDeleteable()
                            .Where(i => i.Folder == folder)
                            .ExecuteCommand();

                            HandyControl.Controls.MessageBox.Success("已将该目录内容移除，请手动刷新音乐库！");
                        }, this, "正在清理数据库！");
                    }
                    // Errors from RemoveIndex are swallowed, so Save below still runs.
                    try
                    {
                        RemoveIndex(folder);
                    }
                    catch { }
                }
                else
                {
                    // First throws InvalidOperationException when no item's FolderPath matches the
                    // Tag.
                    lrcFolders.Remove(lrcFolders.Where(i => i.FolderPath == (menu.Tag).ToString()).First());
                }
            }
            // Save runs after either branch, so a removal is kept even if the window is later
            // closed without pressing the enter button.
            Save();
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartHelper.Run(AppPathInfo.MusicCacheFolder, true);
        }

        private void UITabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(UITabControl.SelectedItem is TabItem Item)
            {
                // The add button is enabled only on the tabs at index 0 and 1.
                UIAddBtn.IsEnabled = UITabControl.SelectedIndex < 2;
            }
        }

        private void ReSetIndex_Click(object sender, RoutedEventArgs e)
        {
            if (HandyControl.Controls.MessageBox.Show("索引可以过滤未发生变动的文件夹加快扫描速度，确定删除索引吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                try
                {
                    
                    // The recursive delete removes every index file for music. If the folder does
                    // not exist, Directory.Delete throws and the error box shows the message.
                    Directory.Delete(AppPathInfo.GetMediaFolderIndexFolderPath(MediaType.Music), true);
                    HandyControl.Controls.MessageBox.Success("索引已全部删除！");
                }
                catch (Exception ex)
                {
                    HandyControl.Controls.MessageBox.Error("删除失败\n" + ex.Message);
                }
            }
        }

        private void ClearCache_Click(object sender, RoutedEventArgs e)
        {
            if (HandyControl.Controls.MessageBox.Show("缓存可以避免重复下载歌词及封面，确定清空缓存吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                try
                {

                    // This works like the index reset but shows no success message.
                    Directory.Delete(AppPathInfo.MusicCacheFolder, true);
                }
                catch (Exception ex)
                {
                    HandyControl.Controls.MessageBox.Error("删除失败\n" + ex.Message);
                }
            }
        }

        private void MenuItemResetIndex_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is MenuItem item)
                {
                    string folder = (item.Tag).ToString();
                    RemoveIndex(folder);
                    HandyControl.Controls.MessageBox.Success("已将该目录索引重置");
                }
            }
            catch (Exception ex)
            {
                HandyControl.Controls.MessageBox.Error("删除失败\n" + ex.Message);
            }
        }

        /// <summary>
        /// Deletes one folder's music index file. A missing file is a no-op, and other IO errors
        /// reach the caller.
        /// </summary>
        public void RemoveIndex(string folder)
        {
            
            string indexPath = AppPathInfo.GetFolderIndexEdbPath(MediaType.Music, folder);
            if (File.Exists(indexPath))
            {
                System.IO.File.Delete(indexPath);
            }
        }


    }
}
