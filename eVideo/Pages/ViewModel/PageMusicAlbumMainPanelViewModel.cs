/*
 * Drives the music album main panel: it pages through albums with an optional text search and
 * opens modal windows to add or manage albums. The paging helper is built in the constructor and
 * calls BuilderSQL for every page load, so the current SearchBarText is read at query time. Search
 * and refresh only set that text and jump to page 1.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using SqlSugar;
using System.Windows;
using System.Windows.Input;

namespace eVideo.Pages.ViewModel
{
    /// <summary>
    /// 一级主页
    /// </summary>
    public class PageMusicAlbumMainPanelViewModel : ObservableRecipient
    {
        public PageMusicAlbumMainPanelViewModel()
        {
            InitializePageJumpHelper();
        }

        /// <summary>
        /// Starts null; BuilderSQL adds the search clause only when IsNothing reports the text as
        /// present.
        /// </summary>
        private string SearchBarText;
        
        #region Initialize

        /// <summary>
        /// 添加专辑命令
        /// </summary>
        public static ICommand AddAlbumCommand => new Lazy<RelayCommand>(() => new(() =>
        {
            // When the lock check returns true, no window opens.
            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }
            var w = new Window.MusicAlbumAddOrEditWindow(EditMode.Add, null);
            w.Owner = Application.Current.MainWindow;
            w.ShowDialog();
        })).Value;

        /// <summary>
        /// 管理所有专辑命令
        /// </summary>
        public static ICommand AlbumManagerCommand => new Lazy<RelayCommand>(() => new(() =>
        {
            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }
            var w = new Window.AlbumManageWindow();
            w.Owner = Application.Current.MainWindow;
            w.ShowDialog();
        })).Value;
        #endregion

        #region 分页辅助

        /// <summary>
        /// 将分页加载辅助类绑定到实体类<see cref="Album"/>以便做单项查询
        /// </summary>
        public PaginationPageJumpHelper.SqlSugarJumpHelper<Album> PageJumpHelper { get; set; }

        /// <summary>
        /// 跳转指定页码
        /// </summary>
        /// <param name="index">指定的页码</param>
        public void Jump(int index)
        {
            PageJumpHelper.JumpShowWaitDialogAsync(index);
        }

        /// <summary>
        /// 初始化分页跳转辅助列表对象
        /// </summary>
        private void InitializePageJumpHelper()
        {
            // After each album item is handed back, the hook fetches that album's poster.
            PageJumpHelper = new(() => BuilderSQL(), () => GlobalData.Config.MusicAlbumOnceLoadNumber, Application.Current.MainWindow);
            PageJumpHelper.ContinueWithByJumpingAddItem = item => MusicCenter.FetchAlbumPoster(item);
        }

        public ICommand RefreshCommand => new Lazy<RelayCommand>(() => new(() =>
        {
            // Clearing the text removes the search clause from the next BuilderSQL call.
            SearchBarText = "";
            Jump(1);
        })).Value;
        #endregion Initialize

        #region SearchBar
        public ICommand SearchBarCommand => new Lazy<RelayCommand<string>>(() => new((parm) =>
        {
            SearchSeries(parm!);
        })).Value;

        /// <summary>
        /// 搜索条目
        /// </summary>
        private void SearchSeries(string parm)
        {
            SearchBarText =parm;
            Jump(1);
        }

        /// <summary>
        /// 构建查询语句
        /// </summary>
        public ISugarQueryable<Album> BuilderSQL()
        {
            var sql = MusicDb.ORM.Queryable<Album>();
            var expr = new SqlSugar.Expressionable<Album>();
            expr.And(i => i.ID > 0);
            // With text "rock", an album matches if its Title, its Artists string form or its
            // Intro contains "rock".
            expr.AndIF(!SearchBarText.IsNothing(), i =>
            i.Title.Contains(SearchBarText) || i.Artists.ToString().Contains(SearchBarText) || i.Intro.Contains(SearchBarText));
            sql.Where(expr.ToExpression());
            // The sort order comes from configuration each time, so a changed album order applies
            // on the next page load.
            sql.OrderBy(GlobalData.OrderByConfig.OrderConfigAlbum.GetOrderByString());
            return sql;
        }
        #endregion SearchBar
    }
}
