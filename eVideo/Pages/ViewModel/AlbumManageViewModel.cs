/*
 * Backs an album management page. A SqlSugar jump helper pages albums from MusicDb, filtered by
 * SearchKeyt and ordered by ID in the direction held in OrderByType, and each loaded album is
 * passed to MusicCenter for its poster. The search, reset and order commands change that state and
 * then jump to page 1, so the next query picks it up. Adding opens a modal editor and puts a saved
 * album at the top of the loaded list. Deleting removes the selected albums from both the list and
 * the database behind a wait dialog.
 */
using System.Collections;
using System.Windows;
using System.Windows.Input;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using HandyControl.Controls;
using SqlSugar;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using eVideo.Window;
using Dialog = eVideo.UserControl.Dialog;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Pages.ViewModel;

public class AlbumManageViewModel : ObservableRecipient
{
    private System.Windows.Window View { get; set; }

    #region 构造方法

    public AlbumManageViewModel(System.Windows.Window view)
    {
        View = view;
        // The jump helper takes View as its owner, so View is assigned first.
        InitializePageJumpHelper();
    }

    #endregion

    #region 删除操作

    /// <summary>
    /// 删除选中专辑
    /// </summary>
    public ICommand DeleteCommand => new Lazy<RelayCommand<IList>>(() => new(list =>
    {
        if (list == null || list.Count < 1)
        {
            return;
        }

        // Anything but OK, including closing the box, cancels the whole delete.
        if (MessageBox.Ask($"确定要删除选中的{list.Count}条数据吗？", "删除确认") != MessageBoxResult.OK)
        {
            return;
        }

        Dialog.ShowWaitDialog(() =>
        {
            MusicDb.TranInvoke(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Walks from the last selected index down to the first. If removing an album
                    // from the shown collection also shrinks the selection list, the indices still
                    // to visit stay valid.
                    for (int i = list.Count; i > 0; i--)
                    {
                        // Each album is handled in its own Background-priority dispatcher call,
                        // and Invoke waits for it to finish before the loop moves to the next
                        // index.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Album album = list[i - 1] as Album;
                            PageJumpHelper.Collection.Remove(album);
                            MusicDb.DeleteAlbum(album);
                            Album.UpdateUI(album, true);
                        }, priority: System.Windows.Threading.DispatcherPriority.Background);
                    }
                });
            });
            // Runs after the loop, still inside the wait dialog's action.
            MessageBox.Success("已将选中的数据删除！", "删除成功！");
        }, View);
    })).Value;

    #endregion

    #region 增加操作

    /// <summary>
    /// 增加专辑
    /// </summary>
    public ICommand AddCommand => new Lazy<RelayCommand>(() => new(() =>
    {
        MusicAlbumAddOrEditWindow window = new MusicAlbumAddOrEditWindow(EditMode.Add) { Owner = View };
        window.ShowDialog();
        // Only a dialog that ends with EditMode.Save adds anything; any other outcome leaves the
        // list as it was.
        if (window.EditMode == EditMode.Save)
        {
            //添加专辑到集合
            PageJumpHelper.Collection?.Insert(0, window.VM.CurrentAlbum.Clone());
        }
    })).Value;

    #endregion

    #region 查询和排序条件

    /// <summary>
    /// 页面数据显示数量
    /// </summary>
    public int PageSize { get; set; } = 60;

    /// <summary>
    /// 重置查询和排序条件，并刷新集合
    /// </summary>
    public ICommand ReSetAndReFreshCommand => new Lazy<RelayCommand>(() => new(() =>
    {
        // Clearing the key switches off the WhereIF filter in the query factory.
        SearchKeyt = "";
        JumpAsync(1);
    })).Value;

    /// <summary>
    /// 排序方式
    /// </summary>
    private OrderByType OrderByType = OrderByType.Desc;

    /// <summary>
    /// 设置排序
    /// </summary>
    public ICommand SetOrderCommand => new Lazy<RelayCommand<bool?>>(() => new(p =>
        {
            // A true argument gives ascending order and false gives descending; the argument has
            // to carry a value.
            OrderByType = p.Value ? OrderByType.Asc : OrderByType.Desc;
            JumpAsync(1);
        }))
        .Value;

    public string SearchKeyt { get; set; }

    public ICommand SearchCommand => new Lazy<RelayCommand<string>>(() => new(name =>
    {
        // A rejected keyword keeps the previous SearchKeyt and the current page.
        if (name.IsNothing())
        {
            MessageBox.Info("关键词不能为空！");
            return;
        }

        SearchKeyt = name;
        JumpAsync(1);
    })).Value;

    #endregion

    #region 页码跳转操作帮助类

    public PaginationPageJumpHelper.SqlSugarJumpHelper<Album> PageJumpHelper
    {
        get;
        set;
    }


    public void JumpAsync(int index)
    {
        PageJumpHelper.JumpShowWaitDialogAsync(index);
    }

    private void InitializePageJumpHelper()
    {
        // The query is rebuilt from this lambda on every jump, so it reads the current SearchKeyt
        // and OrderByType. The title and artists filter applies only when SearchKeyt is not
        // IsNothing, and the page size is read through PageSize in the same way.
        PageJumpHelper = new(() => MusicDb.GetQueryableAlbum().WhereIF(!SearchKeyt.IsNothing(),
                i => i.Title.Contains(SearchKeyt) || i.Artists.ToString().Contains(SearchKeyt)).OrderBy(i => i.ID,
                OrderByType),
            () => PageSize,
            View);
        // Each item the helper reports through ContinueWithByJumpingAddItem is handed to
        // MusicCenter.FetchAlbumPoster.
        PageJumpHelper.ContinueWithByJumpingAddItem = item => { MusicCenter.FetchAlbumPoster(item); };
    }

    #endregion
}
