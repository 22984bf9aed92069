/*
 * Backs a paged list of video series with a name search. The jump helper calls BuilderSQL again at
 * every jump, so the current SearchBarText, private lock and series order setting apply to each
 * load. Search and refresh both store the text and reload page 1. Any loaded series whose Image
 * file is missing has a poster saved from a video poster.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper.PaginationPageJumpHelper;
using SqlSugar;
using System.Windows;
using System.Windows.Input;

namespace eVideo.Pages.ViewModel;

public class PageSeriesMainPanelViewModel : ObservableRecipient
{
    /// <summary>
    /// Name filter read by BuilderSQL. It is null until a search or refresh sets it.
    /// </summary>
    private string SearchBarText;

    public PageSeriesMainPanelViewModel()
    {
        InitializePageJumpHelper();
    }


    public SqlSugarJumpHelper<Series> PageJumpHelper { get; set; }

    public void Jump(int index)
    {
        PageJumpHelper.JumpShowWaitDialogAsync(index);
    }

    private void InitializePageJumpHelper()
    {
        PageJumpHelper = new SqlSugarJumpHelper<Series>(() => BuilderSQL(), () => GlobalData.Config.SeriesOnceLoadNumber, Application.Current.MainWindow);
        PageJumpHelper.ContinueWithByJumpingAddItem = item =>
        {
            //继续寻找封面图
            if (File.Exists(item.Image) == false)
            {
                VideoSeriesCenter.SaveSeriesPosterByHasVideoPoster(item);
            }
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
                    // Clears the name filter so the next BuilderSQL call returns every series
                    // allowed by the lock.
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

    public ISugarQueryable<Series> BuilderSQL()
    {
        var q = MainDb.ORM.Queryable<Series>();
        var expressionable = new Expressionable<Series>();
        expressionable.And(i => i.ID > 0);
        // With the private lock on, series whose IsPrivate is true are left out, while false and
        // null are kept.
        expressionable.AndIF(GlobalData.IsPrivateLock, i=>i.IsPrivate != true);
        // The name condition applies only when SearchBarText has content. For example, "war"
        // matches any series whose Name contains "war".
        expressionable.AndIF(!SearchBarText.IsNothing(), i => i.Name.Contains(SearchBarText));

        q.Where(expressionable.ToExpression());
        q.OrderBy(GlobalData.OrderByConfig.OrderConfigSeries.GetOrderByString());
        return q;
    }

 

}
