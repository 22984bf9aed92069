/*
 * Backs a paged list of photo albums with a title and intro text search. Its static commands open
 * modal add and manage windows owned by the main window, unless GlobalData.IsLockOnlyPlayAndTips
 * reports the lock. The jump helper calls BuilderSQL again at every jump, so the current
 * SearchBarText and album order setting apply each time. Search and refresh both reset to page 1,
 * and each loaded album gets a poster looked up by its Guid.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data.Enum.Base;
using eVideo.Data;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper.PaginationPageJumpHelper;
using eVideo.Window;
using SqlSugar;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace eVideo.Pages.ViewModel;

public class PagePhotoAlbumMainPanelViewModel : ObservableRecipient
{
    /// <summary>
    /// Filter text read by BuilderSQL. It is null until a search or refresh sets it, and refresh
    /// sets it to an empty string.
    /// </summary>
    private string SearchBarText;

    public PagePhotoAlbumMainPanelViewModel()
    {
        InitializePageJumpHelper();
    }

    public static ICommand AddAlbumCommand
    {
        get
        {
            return new Lazy<RelayCommand>(() =>
            {
                return new RelayCommand(() =>
                {
                    // When the lock check returns true, the command returns without opening any
                    // window.
                    if (GlobalData.IsLockOnlyPlayAndTips()) { return; }

                    // Add mode is given a null album because there is no existing album to edit.
                    System.Windows.Window window = new PhotoAlbumAddOrEditWindow(EditMode.Add, null);
                    window.Owner = Application.Current.MainWindow;
                    window.ShowDialog();
                });
            }).Value;
        }
    }

    public static ICommand AlbumManagerCommand
    {
        get
        {
            return new Lazy<RelayCommand>(() =>
            {
                return new RelayCommand(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips()) { return; }

                    System.Windows.Window window = new PhotoAlbumManageWindow();
                    window.Owner = Application.Current.MainWindow;
                    window.ShowDialog();
                });
            }).Value;
        }
    }

    public SqlSugarJumpHelper<PhotoAlbum> PageJumpHelper { get; set; }

    public void Jump(int index)
    {
        PageJumpHelper.JumpShowWaitDialogAsync(index);
    }

    private void InitializePageJumpHelper()
    {
        // The page size is read from GlobalData.Config at each jump, so a changed
        // PhotoAlbumOnceLoadNumber applies to the next load.
        PageJumpHelper = new SqlSugarJumpHelper<PhotoAlbum>(() => BuilderSQL(), () => GlobalData.Config.PhotoAlbumOnceLoadNumber, Application.Current.MainWindow);
        PageJumpHelper.ContinueWithByJumpingAddItem = item =>
        {
            item.Poster = PhotoCenter.GetAlbumPosterByGuid(item.Guid);
        };
    }


    public ICommand RefreshCommand
    {
        get
        {
            return new Lazy<RelayCommand>(() =>
            {
                return new RelayCommand(() =>
                {
                    // Clears the search text so the next BuilderSQL call adds no text condition,
                    // then shows page 1.
                    SearchBarText = "";
                    Jump(1);
                });
            }).Value;
        }
    }

    public ICommand SearchBarCommand
    {
        get
        {
            return new Lazy<RelayCommand<string>>(() =>
            {
                return new RelayCommand<string>(parm =>
                {
                    SearchSeries(parm);
                });
            }).Value;
        }
    }

    private void SearchSeries(string parm)
    {
        SearchBarText = parm;
        Jump(1);
    }

    public ISugarQueryable<PhotoAlbum> BuilderSQL()
    {
        var q = PhotoDb.ORM.Queryable<PhotoAlbum>();
        var expressionable = new Expressionable<PhotoAlbum>();
        // The ID > 0 condition gives the expression at least one term, so it is valid even when no
        // search text is set.
        expressionable.And(i => i.ID > 0);
        // The text condition is added only when SearchBarText has content. It matches on either
        // field, so searching "sea" finds an album whose title or intro contains "sea".
        expressionable.AndIF(!SearchBarText.IsNothing(), i => i.Title.Contains(SearchBarText) || i.Intro.Contains(SearchBarText));

        q.Where(expressionable.ToExpression());
        q.OrderBy(GlobalData.OrderByConfig.OrderConfigPhotoAlbum.GetOrderByString());
        return q;
    }
}
