/*
 * Shows one video series and a paged list of its videos. Setting CurrentSeries also rebuilds the
 * label list from the series' Include text split on '/'. Changing the series does not reload by
 * itself: GetAboutVideo, RefreshVideoCommand or Jump must be called afterwards. Jump does nothing
 * while no series is set. The edit command first checks that the series still exists in the
 * database and shows an error if it does not; otherwise it opens a modal edit window on a clone.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper.PaginationPageJumpHelper;
using HandyControl.Controls;
using SqlSugar;
using System.Windows;
using System.Windows.Input;
using eVideo.Window;

namespace eVideo.Pages.ViewModel;

public class PageSeriesDetailsInfoViewModel : ObservableRecipient
{
    public PageSeriesDetailsInfoViewModel()
    {
        this.InitializePageJumpHelper();
    }

    private Server.Models.Series _CurrentSeries;

    /// <summary> 当前视频系列 </summary>
    public Server.Models.Series CurrentSeries
    {
        get => _CurrentSeries;
        set
        {
            _CurrentSeries = value;
            // The setter reads value.Include, so the value assigned must not be null.
            this.SeriesKeytsLabel = new System.Collections.ObjectModel.ObservableCollection<string>(VideoCenter.GetSplitStringFilterRepeatList(value.Include, '/'));
            OnPropertyChanged(nameof(CurrentSeries));
        }
    }

    private System.Collections.ObjectModel.ObservableCollection<string> _SeriesKeytsLabel;

    public System.Collections.ObjectModel.ObservableCollection<string> SeriesKeytsLabel
    {
        get => _SeriesKeytsLabel;
        set
        {
            _SeriesKeytsLabel = value;
            OnPropertyChanged();
        }
    }


    public ICommand EditSeriesCommand
    {
        get
        {
            return new Lazy<RelayCommand>(() => new RelayCommand(() =>
            {
                // Returns immediately when the lock check reports true, before the database is
                // queried.
                if (GlobalData.IsLockOnlyPlayAndTips()) { return; }

                //判断系列是否存在
                if (MainDb.ORM.Queryable<Server.Models.Series>().Any(item => item.ID == this.CurrentSeries.ID) == false)
                {
                    HandyControl.Controls.MessageBox.Error("信息不存在或已删除！", "错误");
                    return;
                }

                // The Clone result is cast back to Series because Clone is used here as returning
                // a wider type.
                System.Windows.Window window = new VideoSeriesAddOrEditWindow(EditMode.Edit, this.CurrentSeries.Clone() as Server.Models.Series);
                window.Owner = Application.Current.MainWindow;
                window.ShowDialog();
            })).Value;
        }
    }

    /// <summary> 刷新视频 </summary>
    public ICommand RefreshVideoCommand
    {
        get
        {
            return new Lazy<RelayCommand>(() => new RelayCommand(() =>
            {
                this.GetAboutVideo();
            })).Value;
        }
    }

    #region 跳转提取器

    public SqlSugarJumpHelper<Server.Models.Video> PageJumpHelper { get; set; }

    private void InitializePageJumpHelper()
    {
        PageJumpHelper = new SqlSugarJumpHelper<Server.Models.Video>(() =>
        {
            // The query is taken from the current series at each jump, so a newly assigned series
            // applies to the next load.
            var q = MainDb.GetVideosQueryableBySeries(this.CurrentSeries);
            return q;
        },
            () => GlobalData.Config.SeriesAboutVideoLoadNumber,
            Application.Current.MainWindow);
        PageJumpHelper.ContinueWithByJumpingAddItem = item =>
        {
            // Each loaded video fetches its poster image and then its view item info before it is
            // shown.
            item.FetchVideoImage(VideoGetImagePathMode.Poster);
            item.FetchVideoViewItemInfo();
        };
    }

    public void Jump(int index)
    {
        // Without a series there is nothing to query, so the call returns and the current list
        // stays as it is.
        if (this.CurrentSeries == null) { return; }

        PageJumpHelper.JumpShowWaitDialogAsync(index);
    }

    #endregion

    /// <summary> 获取系列视频列表 </summary>
    internal void GetAboutVideo()
    {
        this.Jump(1);
    }
}
