/*
 * Edits the list of folders for the Book media type. The list is loaded from FolderManager into a
 * collection bound to the DataGrid, changed by the add, remove, clear and enable handlers, and
 * written back with SaveFolderManagerItems. In this class only the remove handler and the
 * save-and-close button write the list. Removing folders can also delete matching BookDb rows in
 * one transaction, and two handlers delete scan indexes, either all of them or per folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using HandyControl.Controls;
using Dialog = eVideo.UserControl.Dialog;
using MessageBox = HandyControl.Controls.MessageBox;
using Window = HandyControl.Controls.Window;

namespace eVideo.Window;

/// <summary>
/// BookFolderManagerWindow.xaml 的交互逻辑
/// </summary>
public partial class BookFolderManagerWindow
{
    public BookFolderManagerWindow()
    {
        InitializeComponent();
        GlobalData.RegisterWindowSizeConfig(this);

        Title = "图书目录管理";
        // MediaType is already Book here because field initializers run before the constructor
        // body; a null result becomes an empty collection, so later Add and Remove calls always
        // have a list.
        Folders = FolderManager.GetFolderManagerItems(MediaType) ?? new ObservableCollection<FolderManagerItem>();
        UIDataGrid.ItemsSource = Folders;
    }

    public ObservableCollection<FolderManagerItem> Folders { get; set; }

    private MediaType MediaType = MediaType.Book;

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        if (!DialogHelper.ShowFolderDialog(out var path, "选择文件夹", ""))
        {
            return;
        }

        // Duplicates are matched by exact path text, so D:\Books and D:\Books\ count as different
        // folders.
        if (Folders.Any(i => i.FolderPath == path))
        {
            MessageBox.Info("该目录已存在！");
            return;
        }

        // For D:\Books\Novels this stores DirName D:\ (the path root) and FolderName Novels; new
        // entries start enabled.
        Folders.Add(new FolderManagerItem
        {
            DirName = Path.GetPathRoot(path),
            FolderName = new DirectoryInfo(path).Name,
            FolderPath = path,
            IsEnable = true,
        });
    }

    private async void Button_Click_1(object sender, RoutedEventArgs e)
    {
        if (UIDataGrid.SelectedItems?.Count == 0)
        {
            return;
        }

        if (MessageBox.Show("确定要删除选中的目录吗？", "删除", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
        {
            return;
        }

        bool isCleanSql = false;
        if (MessageBox.Show("是否同时删除数据库？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
            MessageBoxResult.Yes)
        {
            isCleanSql = true;
        }

        // This is a deferred query over the grid selection; it is enumerated inside the wait
        // dialog, which finishes before any rows are removed from Folders below.
        var folderList = UIDataGrid.SelectedItems.Cast<FolderManagerItem>().Select(i => i.FolderPath);
        if (isCleanSql)
        {
            await Dialog.ShowWaitDialogAsync(() =>
            {
                BookDb.ORM.BeginTran();
                foreach (var path in folderList)
                {
                    // Trailing separators are cut and one separator is appended, so D:\Books\
                    // gives the prefix D:\Books\, which matches D:\Books\a.epub but not
                    // D:\BooksOld\b.epub.
                    var prefix = path.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                    var videoList = BookDb.GetQueryable()
                        .Where(i=>i.Path.StartsWith(prefix))
                        .Select(i => new Book { ID = i.ID });
                    BookDb.ForEach(videoList,
                        item =>
                        {
                            // A failed delete is swallowed, so the remaining books are still
                            // processed and the transaction is still committed.
                            try
                            {
                                BookDb.Delete(item);
                            }
                            catch
                            {
                            }
                        });
                }

                BookDb.ORM.CommitTran();
            }, this, "正在清理数据库，请稍后！");
        }

        // Relies on SelectedItem moving to another selected row after each removal, and ends when
        // nothing is selected.
        while (UIDataGrid.SelectedItem != null)
        {
            Folders.Remove((FolderManagerItem)UIDataGrid.SelectedItem);
        }

        FolderManager.SaveFolderManagerItems(MediaType, Folders);
    }

    private void Button_Click_2(object sender, RoutedEventArgs e)
    {
        FolderManager.SaveFolderManagerItems(MediaType, Folders);
        Close();
    }

    private void Button_Click_3(object sender, RoutedEventArgs e)
    {
        if (MessageBox.Show("索引可以过滤未发生变动的文件夹加快扫描速度，确定删除索引吗？", "删除",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question) != MessageBoxResult.Yes)
        {
            return;
        }

        try
        {
            // Deletes the whole index folder for this media type recursively; an IO error is shown
            // in a message box instead of being thrown.
            Directory.Delete(AppPathInfo.GetMediaFolderIndexFolderPath(MediaType), true);
            MessageBox.Success("已将所有索引重置！");
        }
        catch (Exception ex)
        {
            MessageBox.Error("删除失败\n" + ex.Message);
        }
    }

    private void UIMenuClearDir_Click(object sender, RoutedEventArgs e)
    {
        if (MessageBox.Show("确定要清空所有目录吗？", "删除", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
        {
            return;
        }

        // Clears only the in-memory list; the change is not saved here.
        Folders.Clear();
    }

    private void UIResetIndex_Click(object sender, RoutedEventArgs e)
    {
        if (UIDataGrid.SelectedItem == null)
        {
            return;
        }

        foreach (var t in UIDataGrid.SelectedItems)
        {
            var item = t as FolderManagerItem;
            try
            {
                // Deletes one index file per selected folder; a failure is ignored, and the
                // success message is shown regardless.
                File.Delete(AppPathInfo.GetFolderIndexEdbPath(MediaType, item.FolderPath));
            }
            catch
            {
            }
        }

        MessageBox.Success("已将选择的目录索引重置！");
    }

    private void Button_Click_EnableT(object sender, RoutedEventArgs e)
    {
        if (UIDataGrid.SelectedItem == null)
        {
            return;
        }

        // Sets IsEnable on the items in place; like adding, this is persisted only when a removal
        // or the save button writes the list.
        foreach (var t in UIDataGrid.SelectedItems)
        {
            (t as FolderManagerItem).IsEnable = true;
        }
    }

    private void Button_Click_EnableF(object sender, RoutedEventArgs e)
    {
        if (UIDataGrid.SelectedItem == null)
        {
            return;
        }

        foreach (var t in UIDataGrid.SelectedItems)
        {
            (t as FolderManagerItem).IsEnable = false;
        }
    }
}
