/*
 * Code-behind for the paged photo list tab. Paging and sorting go to PhotoMainPanelViewModel, and
 * an operations menu runs bulk actions on the photos selected in UIVirtualItemsControls. Each
 * database-changing action goes through SetTranColleciton, which copies the selection and runs the
 * per-photo action for each photo inside one PhotoDb transaction, shown behind a cancel dialog.
 * Album actions change a photo's Album list and write only that column. Deletions remove the photo
 * from the view model's collection and the database, and from disk when the user asks for that.
 */
using eVideo.Data;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.UserControl.Dialogs.Controls;
using eVideo.ViewModel;
using EControl.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EControl.Controls.TabFrame.Interface;
using System.IO;
using eVideo.MediaCenter;

namespace eVideo.Pages
{
    /// <summary>
    /// 媒体主界面
    /// </summary>
    public partial class PagePhotoMainPanel : HandyControl.Controls.SimplePanel, ITabPage
    {
        string ITabPage.Name { get; } = nameof(PagePhotoMainPanel);
        /// <summary>
        /// 标签页首次导航委托
        /// </summary>
        Action<object> ITabPage.NavigateContinueWithInvoke { get; } = (p) =>
        {
            // On first navigation the main window background is set with an empty path, and then
            // the view model is initialized.
            GlobalData.SetMainWindowBackgroud(string.Empty, true, false);
            ViewModelLocator.Instance.PhotoMainPanelViewModel.Initialize();
        };

        /// <summary>
        /// 构造一个媒体主界面
        /// </summary>
        public PagePhotoMainPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 页码更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UIPagination_PageUpdated(object sender, HandyControl.Data.FunctionEventArgs<int> e)
        {
            // PageJumpHelper may be null here, and then the command is skipped; the scroll reset
            // still runs so a new page starts at the top.
            ViewModelLocator.Instance.PhotoMainPanelViewModel.PageJumpHelper?.PageUpdatedCmd.Execute(e);
            SetMainVideoScrollToTop();
        }
        /// <summary>
        /// 打开按钮的上下文菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenBtnContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // 从代码打开的菜单没有放置目标，也就取不到按钮的 DataContext
            (sender as Button).ContextMenu.PlacementTarget = sender as Button;
            (sender as Button).ContextMenu.IsOpen = true;
        }

        #region 视图操作
        /// <summary>
        /// 主界面滚动到顶端
        /// </summary>
        private void UIGotoTop_Click(object sender, RoutedEventArgs e)
        {
            SetMainVideoScrollToTop();
        }
        /// <summary>
        /// 主界面滚动到顶端
        /// </summary>
        public void SetMainVideoScrollToTop()
        {
            EControl.Tools.Helper.VisualHelper.GetChild<ScrollViewer>(UIVirtualItemsControls)?.ScrollToTop();
        }

        /// <summary>
        /// 选择排序方式
        /// </summary>
        private void UISortBtn_Click(object sender, RoutedEventArgs e)
        {
            UISortPopup.IsOpen = true;
        }

        /// <summary>
        /// 选择排序字段（再次选择同一字段时切换升序/降序）
        /// </summary>
        private void UISelectOrder_Click(object sender, RoutedEventArgs e)
        {
            var config = GlobalData.OrderByConfig.OrderConfigPhoto;
            var field = (string)((FrameworkElement)sender).Tag;
            // This uses the same toggle as the other panels: picking the current field while it is
            // Desc switches to Asc, and every other pick gives Desc. It is computed before
            // OrderField is overwritten.
            config.OrderByType = config.OrderField == field && config.OrderByType == SqlSugar.OrderByType.Desc ? SqlSugar.OrderByType.Asc : SqlSugar.OrderByType.Desc;
            config.OrderField = field;
            UISortPopup.IsOpen = false;
            // This panel reloads through ReLoadCommand, where the album and series panels call
            // Jump(1).
            ViewModelLocator.Instance.PhotoMainPanelViewModel.ReLoadCommand.Execute(null);
        }

        /// <summary>
        /// 打开操作菜单
        /// </summary>
        private void UIOprationBtn_Click(object sender, RoutedEventArgs e)
        {
            UIOprationMenu.IsOpen = true;
        }

        /// <summary>
        /// 执行操作菜单中选择的操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void UIOprationMenu_Click(object sender, RoutedEventArgs e)
        {
            // Clicks not raised by a MenuItem are ignored.
            if (sender is not MenuItem item)
            {
                return;
            }

            // Actions are chosen by header text, so each case label must match its menu header
            // exactly. A header that is not a string becomes null and matches no case.
            switch (item.Header as string)
            {
                //列表操作菜单
                case "全选":
                    UIVirtualItemsControls.SelectAll();
                    break;
                case "取消选择":
                    UIVirtualItemsControls.UnselectAll();
                    break;
                case "设置为最爱":
                case "取消最爱":
                    // Both headers share this branch; the header text decides whether
                    // SetLoveCommand receives true or false.
                    bool isLove = item.Header.ToString()=="设置为最爱";
                    SetTranColleciton(
                            (Photo item) =>
                            {
                                item.SetLoveCommand.Execute(isLove);
                            }
                            );
                    break;
                case "添加到相册":
                    // The album picker's result content is used as the album's Guid, both for the
                    // photo's Album list and for the poster lookup below.
                    DialogResult<string> d = await EControl.Controls.Dialog.ShowGetResult<string>(System.Windows.Application.Current.MainWindow, new PhotoAlbumSelectDialog());
                    DialogResult<string> res = d;
                    // A null result, or IsSave not true, leaves every photo unchanged.
                    if (res?.IsSave == true)
                    {
                        SetTranColleciton(
                                (Photo item) =>
                                {
                                    // Photos already in the album are skipped, which keeps the
                                    // Album list free of duplicates and avoids a needless update.
                                    if (!item.Album.Contains(res.ResultContent))
                                    {
                                        item.Album.Add(res.ResultContent);
                                        // Only the Album column is written, so other fields of the
                                        // photo in the database are left as they are.
                                        PhotoDb.GetUpdateable(item)
                                        .UpdateColumns(i => new
                                        {
                                            i.Album
                                        })
                                        .ExecuteCommand();
                                    }
                                }
                                );
                        //更新相册封面
                        PhotoAlbum currentAlbum = ViewModelLocator.Instance.PhotoAlbumMainPanelViewModel.PageJumpHelper.Collection.FirstOrDefault(i=>i.Guid== res.ResultContent);
                        // The poster is refreshed only if the album is in the currently loaded
                        // page of the album panel's collection.
                        if (currentAlbum!=null)
                        {
                            currentAlbum.Poster = PhotoCenter.GetAlbumPosterByGuid(res.ResultContent);
                        }
                    }
                    break;
                case "从相册移除":
                    // Removal works on the album this page is showing; with no current album the
                    // item does nothing.
                    if(ViewModelLocator.Instance.PhotoMainPanelViewModel.CurrentPhotoAlbum != null)
                    {
                        string albumGuid = ViewModelLocator.Instance.PhotoMainPanelViewModel.CurrentPhotoAlbum.Guid;
                        SetTranColleciton(
                               (Photo item) =>
                               {
                                   if (item.Album.Contains(albumGuid))
                                   {
                                       // The photo also leaves the displayed list, because it no
                                       // longer belongs to the album being shown.
                                       ViewModelLocator.Instance.PhotoMainPanelViewModel.PageJumpHelper.Collection.Remove(item);
                                       item.Album.Remove(albumGuid);
                                       PhotoDb.GetUpdateable(item)
                                       .UpdateColumns(i => new
                                       {
                                           i.Album
                                       })
                                       .ExecuteCommand();
                                   }
                               }
                               );
                    }
                    break;
                    //列表删除菜单
                case "从列表中删除":
                case "从磁盘中删除文件":
                    bool isDeleteFile = item.Header.ToString() == "从磁盘中删除文件";
                    // One confirmation covers both delete actions; any answer other than Yes
                    // returns before anything changes.
                    if(HandyControl.Controls.MessageBox.Show("确定要删除选中的内容吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Question)!= MessageBoxResult.Yes)
                    {
                        return;
                    }
                    else if(isDeleteFile&& HandyControl.Controls.MessageBox.Show("从磁盘删除文件将无法恢复，是否继续？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        // Deleting files from disk needs a second Yes, because the files cannot be
                        // restored.
                        return;
                    }
                    SetTranColleciton(
                            (Photo item) =>
                            {
                                ViewModelLocator.Instance.PhotoMainPanelViewModel.PageJumpHelper.Collection.Remove(item);
                                PhotoDb.Delete(item);
                                if (isDeleteFile)
                                {
                                    // Any failure deleting the file is caught, so the database
                                    // delete and the remaining photos still go ahead.
                                    try
                                    {
                                        File.Delete(item.Path);
                                    }
                                    catch { }
                                }
                            });
                    break;
            }
        }

        /// <summary>
        /// 对选中的执行操作（事务处理）
        /// </summary>
        /// <param name="itemAction">执行过程</param>
        private void SetTranColleciton(Action<Photo> itemAction)
        {
            // ToList copies the selection before any action runs, because the actions remove
            // photos from the bound collection, which can change SelectedItems during the loop.
            // Cast throws if a selected item is not a Photo.
            IEnumerable<Photo> slectedList = UIVirtualItemsControls.SelectedItems.Cast<Photo>().ToList();
            UserControl.Dialog.ShowCancelDialog((cancel) =>
            {
                // All per-photo actions for the selection run inside a single PhotoDb.TranInvoke
                // call, so their database writes share one transaction.
                PhotoDb.TranInvoke(
                       () =>
                       {
                           foreach (Photo item in slectedList)
                           {
                               itemAction.Invoke(item);
                           }
                       });
            }, System.Windows.Application.Current.MainWindow,
                 "请稍后！");
        }

        /// <summary>
        /// 选择所有的图片
        /// </summary>
        private void UISelectAllBtn_Click(object sender, RoutedEventArgs e)
        {
            // Does the same as the "全选" menu case.
            UIVirtualItemsControls.SelectAll();
        }
        /// <summary>
        /// 取消选择所有的图片
        /// </summary>
        private void UISelectUnAllBtn_Click(object sender, RoutedEventArgs e)
        {
            UIVirtualItemsControls.UnselectAll();
        }
        #endregion
    }
}
