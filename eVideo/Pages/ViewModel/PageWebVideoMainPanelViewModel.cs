/*
 * Pages web videos from WebVideoDb into a SqlSugar jump helper whose query is rebuilt by
 * BuilderSQL on each jump, using the current search text, the private lock and the configured
 * ordering. Refresh clears the search text and search sets it, and both reload page 1.
 */
using System.Windows.Input;
using System.Windows;
using eVideo.Data;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using SqlSugar;

namespace eVideo.Pages.ViewModel;

public class PageWebVideoMainPanelViewModel : ObservableRecipient
{
    #region 构造方法

    public PageWebVideoMainPanelViewModel()
    {
        InitializePageJumpHelper();
    }

    #endregion

    #region 页码跳转操作帮助类

    public PaginationPageJumpHelper.SqlSugarJumpHelper<WebVideo> PageJumpHelper
    {
        get;
        set;
    }

    public void Jump(int index)
    {
        PageJumpHelper.JumpShowWaitDialogAsync(index);
    }

    private void InitializePageJumpHelper()
    {
        // The page size comes from GlobalData.Config.VideoOnceLoadNumber and is read at each jump;
        // the wait dialog belongs to the main window.
        PageJumpHelper = new(() => BuilderSQL(), () => GlobalData.Config.VideoOnceLoadNumber,
            Application.Current.MainWindow);
    }

    #endregion

    #region 读取网页视频列表

    private string SearchBarText;

    /// <summary>
    /// 刷新
    /// </summary>
    public ICommand RefreshCommand => new Lazy<RelayCommand>(() => new(() =>
    {
        SearchBarText = "";
        Jump(1);
    })).Value;

    /// <summary>
    /// 搜索
    /// </summary>
    public ICommand SearchBarCommand => new Lazy<RelayCommand<string>>(() => new(parm => { Search(parm); })).Value;

    private void Search(string parm)
    {
        SearchBarText = parm;
        Jump(1);
    }

    /// <summary>
    /// 读取网页视频列表-构建SQL语句
    /// </summary>
    public ISugarQueryable<WebVideo> BuilderSQL()
    {
        ISugarQueryable<WebVideo> where = WebVideoDb.ORM.Queryable<WebVideo>();
        Expressionable<WebVideo> whereExpr = new();
        whereExpr.And(i => i.ID > 0);
        // With the private lock on, rows whose IsPrivate is true are hidden, while false and null
        // both pass.
        whereExpr.AndIF(GlobalData.IsPrivateLock, i => i.IsPrivate != true);
        // One search term is matched against the title, genre, intro and the text of the episode
        // count.
        whereExpr.AndIF(!SearchBarText.IsNothing(), i =>
            i.Title.Contains(SearchBarText) || i.Genre.Contains(SearchBarText) || i.Intro.Contains(SearchBarText) ||
            i.Episodes.ToString().Contains(SearchBarText));
        where.Where(whereExpr.ToExpression());
        where.OrderBy(GlobalData.OrderByConfig.OrderConfigWebVideo.GetOrderByString());
        return where;
    }

    #endregion
}
