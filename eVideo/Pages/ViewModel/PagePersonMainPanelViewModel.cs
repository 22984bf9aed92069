/*
 * Backs a paged list of people that is filtered through a QueryPersonHelper and sorted by the
 * global person order setting. The constructor creates a SqlSugarJumpHelper that calls BuilderSql
 * again on every page jump, so it always uses the helper's current keyword and filters. Search
 * stores the keyword and refresh resets the filters. Both then reload from page 1, and each loaded
 * person gets its image set from its head pack.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Server.QueryHelper;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper.PaginationPageJumpHelper;
using SqlSugar;
using System.Windows;
using System.Windows.Input;

namespace eVideo.Pages.ViewModel;

public class PagePersonMainPanelViewModel : ObservableRecipient
{
    public PagePersonMainPanelViewModel()
    {
        InitializePageJumpHelper();
        QueryPersonHelper = new QueryPersonHelper();
    }


    public ISugarQueryable<Person> BuilderSql()
    {
        // IsOrder is turned off on the helper before the query is built, and ordering is then
        // applied below from the global person order configuration.
        QueryPersonHelper.IsOrder = false;
        var q = QueryPersonHelper.GetSugarQueryable();

        q.OrderBy(GlobalData.OrderByConfig.OrderConfigPerson.GetOrderByString());
        return q;
    }

    public QueryPersonHelper QueryPersonHelper { get; set; }

    public ICommand RefreshCommand
    {
        get
        {
            // A new Lazy and command are built on every read of the property, so each binding gets
            // its own RelayCommand instance.
            return new Lazy<RelayCommand>(() =>
            {
                return new RelayCommand(() =>
                {
                    // Resets the helper's filter conditions and then reloads the first page with
                    // the unfiltered query.
                    QueryPersonHelper.ReSetWhere();
                    Jump(1);
                });
            }).Value;
        }
    }

    public SqlSugarJumpHelper<Person> PageJumpHelper { get; set; }

    private void InitializePageJumpHelper()
    {
        // The query and the page size are both passed as delegates, so they are read again at each
        // jump. QueryPersonHelper is first used here, when a jump runs, not during construction.
        PageJumpHelper = new SqlSugarJumpHelper<Person>(() => BuilderSql(), () => GlobalData.Config.PersonOnceLoadNumber, Application.Current.MainWindow);
        PageJumpHelper.ContinueWithByJumpingAddItem = p =>
        {
            PersonCenter.SetPersonImageByHeadPack(p);

        };

    }

    public void Jump(int index)
    {
        PageJumpHelper.JumpShowWaitDialogAsync(index);
    }

    public ICommand SearchBarCommand
    {
        get
        {
            return new Lazy<RelayCommand<string>>(() =>
            {
                return new RelayCommand<string>(parm =>
                {
                    SearchPerson(parm);
                });
            }).Value;
        }
    }

    private void SearchPerson(string parm)
    {
        // Only the keyword is stored here. It takes effect when Jump(1) rebuilds the query through
        // BuilderSql.
        QueryPersonHelper.Keytword = parm;
        Jump(1);
    }
}
