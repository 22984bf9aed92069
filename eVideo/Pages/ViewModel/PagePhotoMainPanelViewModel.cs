/*
 * Backs the paged photo library page. Its filter state is a search expression
 * (SQLWhereExpression), an optional album, an optional folder and a class name, and all of these
 * are combined each time a page is loaded. The constructor does nothing: Initialize must run
 * before any jump, because it creates PageJumpHelper and loads the first page. The album and
 * folder are kept mutually exclusive, since every command that sets one clears the other. Their
 * Visibility properties follow whether each one is null. Commands change the filter state and then
 * call ResetSQLWhereAndJump, which replaces the search expression and reloads page 1 on the UI
 * thread.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data;
using eVideo.Data.Model;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Helper.PaginationPageJumpHelper;
using eVideo.UserControl;
using EControl.Controls;
using SqlSugar;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using eVideo.Window;
using HandyControl.Tools;
using Dialog = eVideo.UserControl.Dialog;

namespace eVideo.Pages.ViewModel;

public class PagePhotoMainPanelViewModel : ObservableRecipient
{
    private bool _IsInitialize;
    /// <summary>
    /// Only the value "我的最爱" changes the query, by adding an IsLove filter. The default value adds
    /// no class condition.
    /// </summary>
    private string CurrentClassCase { get; set; } = "我的照片";

    public PagePhotoMainPanelViewModel()
    {

    }

    #region 功能

    public bool IsInitialized =>_IsInitialize ;

    public void Initialize()
    {
        // The guard makes Initialize idempotent, so later calls neither replace the helper nor
        // reload.
        if (IsInitialized) { return; }

        _IsInitialize = true;
        // The helper must exist before the reset below calls Jump; otherwise PageJumpHelper would
        // still be null.
        InitializePageJumpHelper();
        ResetSQLWhereAndJump();
    }

    #region *****相册*****
    private PhotoAlbum _CurrentPhotoAlbum;

    public PhotoAlbum CurrentPhotoAlbum
    {
        get => _CurrentPhotoAlbum;
        set
        {
            _CurrentPhotoAlbum = value;
            this.OnPropertyChanged(nameof(CurrentPhotoAlbum));
            // Assigning null hides the album header area, and any album shows it.
            this.AlbumVisibility = value == null ? Visibility.Collapsed : Visibility.Visible;
        }
    }


    private Visibility _AlbumVisibility = Visibility.Collapsed;

    public Visibility AlbumVisibility
    {
        get => _AlbumVisibility;
        set
        {
            _AlbumVisibility = value;;
            this.OnPropertyChanged(nameof(AlbumVisibility));
        }
    }

    /// <summary> 编辑相册 </summary>
    public ICommand EditAlbumCommand
    {
        get
        {
            return new Lazy<RelayCommand>(() => new RelayCommand(() =>
            {
                // The edit window receives a Clone of the current album rather than the instance
                // shown on this page.
                System.Windows.Window window = new PhotoAlbumAddOrEditWindow(EditMode.Edit, CurrentPhotoAlbum.Clone()
                );
                window.Owner = Application.Current.MainWindow;
                window.ShowDialog();
            })).Value;
        }
    }

    #endregion

    #region *****文件夹*****

    /// <summary> 设置相册 </summary>
    public ICommand SetPhotoAlbumCommand
    {
        get
        {
            return new Lazy<RelayCommand<PhotoAlbum>>(() => new RelayCommand<PhotoAlbum>(param =>
            {
                // Checks the album button and navigates to the photo library page before applying
                // the album filter.
                GlobalTabPage.Instance.PagePhotoMainPanel.UIPhotoAlbumBtn.IsChecked = true;
                GlobalTabPage.Instance.NavigatePage(PageCode.PhotoLib);

                this.CurrentPhotoAlbum = param;
                // Clearing the folder keeps the album and folder filters from both applying. The
                // reset then also drops any text search.
                this.CurrentFolder = null;
                ResetSQLWhereAndJump();
            })).Value;
        }
    }

    private Visibility _FolderItemVisibility = Visibility.Collapsed;

    public Visibility FolderItemVisibility
    {
        get => _FolderItemVisibility;
        set
        {
            _FolderItemVisibility = value; ;
            this.OnPropertyChanged(nameof(FolderItemVisibility));
        }
    }

    private FolderManagerItem _CurrentFolder;

    public FolderManagerItem CurrentFolder
    {
        get => _CurrentFolder;
        set
        {
            _CurrentFolder = value;
            this.OnPropertyChanged(nameof(CurrentFolder));
            this.FolderItemVisibility = value == null ? Visibility.Collapsed : Visibility.Visible;
        }
    }



    /// <summary> 设置文件夹 </summary>
    public ICommand SetFolderCommand
    {
        get
        {
            return new Lazy<RelayCommand<FolderManagerItem>>(() => new RelayCommand<FolderManagerItem>(param =>
            {
                // Clears the album before setting the folder, mirroring SetPhotoAlbumCommand so
                // that only one of the two filters is active.
                this.CurrentPhotoAlbum = null;
                this.CurrentFolder = param;
                ResetSQLWhereAndJump();
            })).Value;
        }
    }

    #endregion

    /// <summary> 重新加载且显示首页 </summary>
    public ICommand ReLoadCommand
    {
        get
        {
            return new Lazy<RelayCommand>(() => new RelayCommand(() =>
            {
                ResetSQLWhereAndJump();
            })).Value;
        }
    }


    /// <summary> 搜索 </summary>
    public ICommand SearchCommand
    {
        get
        {
            return new Lazy<RelayCommand<string>>(() => new RelayCommand<string>(param =>
            {
                // Blank or whitespace input is ignored, and the current results and filters stay
                // as they are.
                if (String.IsNullOrWhiteSpace(param))
                    return;

                // The search replaces the whole SQLWhereExpression with a path match, so "beach"
                // keeps photos whose Path contains "beach". Album, folder and class filters are
                // added separately when the query is built, so they still apply.
                var q = new Expressionable<Photo>().And(i => i.Path.Contains(param));
                ResetSQLWhereAndJump(q);
            })).Value;
        }
    }


    /// <summary> 设置分类 </summary>
    public ICommand SetClassCommand
    {
        get
        {
            return new Lazy<RelayCommand<string>>(() => new RelayCommand<string>(async param =>
            {
                if (String.IsNullOrWhiteSpace(param)) { return; }

                // The class is recorded before the switch, so even the album navigation case
                // changes CurrentClassCase. Any later reload then stops applying the favourites
                // filter.
                this.CurrentClassCase = param;

                switch (param)
                {
                    case "我的相册":
                        // Only navigates to the album library; the photo query is not reloaded.
                        GlobalTabPage.Instance.NavigatePage(PageCode.PhotoAlbumLib);
                        break;

                    case "文件夹":
                        {
                            // The folder filter changes only if the dialog result reports IsSave.
                            // A cancelled dialog leaves the album, folder and results unchanged.
                            var res = await Dialog.ShowSelectFolderManagerItemDialogAsycn(MediaType.Photo, Application.Current.MainWindow);
                            if (res.IsSave)
                            {
                                this.CurrentPhotoAlbum = null;
                                this.CurrentFolder = null;
                                SetFolderCommand.Execute(res.ResultContent);
                            }
                        }
                        break;

                    default:
                        {
                            // Any other class, such as the favourites class, clears album and
                            // folder and resets the search. The query builder then applies the
                            // class condition.
                            this.CurrentPhotoAlbum = null;
                            this.CurrentFolder = null;
                            ResetSQLWhereAndJump();
                        }
                        break;
                }
            })).Value;
        }
    }

    public ICommand FolderManagerCommand
    {
        get
        {
            return new Lazy<RelayCommand>(() => new RelayCommand(() =>
            {
                System.Windows.Window window = new PhotoFolderManagerWindow();
                window.Owner = Application.Current.MainWindow;
                window.ShowDialog();
            })).Value;
        }
    }

    #endregion


   

    #region 跳转提取机

    public SqlSugarJumpHelper<Photo> PageJumpHelper { get; set; }

    public void Jump(int index)
    {
        PageJumpHelper.JumpShowWaitDialogAsync(index);
    }

    private void InitializePageJumpHelper()
    {
        // Runs at every jump, so it combines the search expression, album, folder and class
        // filters as they are at that moment.
        PageJumpHelper = new SqlSugarJumpHelper<Photo>(() =>
        {
            var Photo = PhotoDb.GetQueryable();

            // SQLWhereExpression must already be set, which ResetSQLWhereAndJump does before each
            // Jump.
            var where = new Expressionable<Photo>().And(this.SQLWhereExpression.ToExpression());
            where.AndIF(CurrentPhotoAlbum != null,i=> i.Album.ToString().Contains(CurrentPhotoAlbum.Guid));
            where.AndIF(CurrentFolder != null, i => i.Path.Contains(CurrentFolder.FolderPath));
            where.AndIF(CurrentClassCase == "我的最爱", i => i.IsLove == true);

            // With the private lock on, rows whose IsPrivate is true are excluded, while false and
            // null are kept. Ordering comes from the global photo order setting.
            var q = Photo.Where(
                where.AndIF(GlobalData.IsPrivateLock ,i=>i.IsPrivate !=true).ToExpression())
                .OrderBy(GlobalData.OrderByConfig.OrderConfigPhoto.GetOrderByString());
            return q;
        },
            () => GlobalData.Config.PhotoOnceLoadNumber,
            Application.Current.MainWindow);
        PageJumpHelper.ContinueWithByJumpingAddItem = item =>
        {
            // Each loaded photo gets its thumbnail path from its Guid.
            item.Poster = AppPathInfo.GetPhotoThumbnailPath(item.Guid);
        };
            // The helper is assigned after construction, so bindings to PageJumpHelper are
            // notified of the new instance.
            OnPropertyChanged(nameof(PageJumpHelper));
    }

    public Expressionable<Photo> SQLWhereExpression { get; set; }


    public void ResetSQLWhereAndJump(Expressionable<Photo> expressionable = null)
    {
        // Dispatcher.Invoke runs the reset on the UI thread whichever thread calls it, for example
        // the continuation after the folder dialog is awaited.
        Application.Current.Dispatcher.Invoke(() =>
        {
            // A null argument gives a match-all ID > 0 expression, which clears any previous text
            // search.
            this.SQLWhereExpression = expressionable == null
                               ? new Expressionable<Photo>().And(i => i.ID > 0)
                               : expressionable;
            this.Jump(1);
        });
    }
    #endregion
}
