/*
 * Drives the book main panel: it loads the shelf list, turns the chosen shelf or a search term
 * into a SqlSugar filter, and hands that filter to a paging helper that loads one page of books.
 * Every filter change goes through ResetSQLWhereAndJump, which stores the new expression in
 * SQLWhereExpression and jumps to page 1. The paging helper's query lambda reads
 * SQLWhereExpression each time a page loads. Initialize must therefore build the helper before the
 * first reset, and it runs only once per instance.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using SharpCompress;
using SqlSugar;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace eVideo.Pages.ViewModel
{
    //下面是用于Binding
    public class PageBookMainPanelViewModel : ObservableRecipient
    {
        #region Initialize
        /// <summary>
        /// 视图是否被第一次加载
        /// </summary>
        private bool _IsInitialize;

        public bool IsInitialized => _IsInitialize;

        /// <summary>
        /// 页面初始化
        /// </summary>
        public void Initialize()
        {
            // Repeated calls (for example, when the view is loaded again) return here, so the
            // shelf list and current filter survive.
            if (IsInitialized)
            {
                return;
            }
            _IsInitialize = true;
            // The helper must exist before ResetSQLWhereAndJump, because Jump calls PageJumpHelper
            // directly.
            BookCaseCollection = BookCenter.GetBookCase();
            InitializePageJumpHelper();
            ResetSQLWhereAndJump();
        }
        #endregion
        #region BookCase
        private ObservableCollection<string> _BookCaseCollection;

        /// <summary>
        /// 当前所处书架，用于SetBookCaseCommand命令
        /// </summary>
        private string CurrentBookCase { get; set; } = "全部图书";

        public ObservableCollection<string> BookCaseCollection
        {
            get { return _BookCaseCollection; }
            set { _BookCaseCollection = value; OnPropertyChanged($"{nameof(BookCaseCollection)}"); }
        }

        /// <summary>
        /// 管理书架
        /// </summary>
        public ICommand BookCaseManagerCommand => new Lazy<RelayCommand>(() => new(async () =>
        {
            // The dialog gets the current shelves (or an empty array when the collection is null)
            // and its result replaces the collection.
            BookCaseCollection = new(await Dialog.ShowTagEditStringArrDialogAsync(BookCaseCollection?.ToArray() ?? new string[0], Application.Current.MainWindow, EditTagType.BookGenre, true));
            // Saving happens before the two fixed entries are removed, so the save receives the
            // dialog's list unchanged, and only the bound list drops them.
            BookCenter.SaveBookCase(BookCaseCollection);
            BookCaseCollection.Remove("全部图书");
            BookCaseCollection.Remove("我的最爱");
        })).Value;

        /// <summary>
        /// 切换书架
        /// </summary>
        public ICommand SetBookCaseCommand => new Lazy<RelayCommand<string>>(() => new(param =>
        {
            // A blank name is ignored and keeps the previous shelf and filter.
            if (string.IsNullOrWhiteSpace(param))
            {
                return;
            }
            CurrentBookCase = param;
            switch (param)
            {
                case "全部图书":
                    ResetSQLWhereAndJump();
                    break;
                case "我的最爱":
                    ResetSQLWhereAndJump(new SqlSugar.Expressionable<Book>().And(i => i.IsLove == true));
                    break;
                default:
                    // Contains is a substring match on Genre, so a shelf named "Sci" also lists
                    // books whose Genre is "Sci-Fi".
                    ResetSQLWhereAndJump(new SqlSugar.Expressionable<Book>().And(i => i.Genre.Contains(param)));
                    break;
            }
        })).Value;
        #endregion
        #region Other

        /// <summary>
        /// 重新加载当前书架
        /// </summary>
        public ICommand ReLoadCommand => new Lazy<RelayCommand>(() => new(() =>
        {
            // Only the shelf filter is re-applied, so an active search is dropped on reload.
            SetBookCaseCommand.Execute(CurrentBookCase);
        })).Value;

        /// <summary>
        /// 搜索图书
        /// </summary>
        public ICommand SearchCommand => new Lazy<RelayCommand<string>>(() => new(param =>
        {
            if (string.IsNullOrWhiteSpace(param))
            {
                return;
            }
            // The same term is substring-matched against eight text columns and any single hit
            // qualifies. CurrentBookCase is left unchanged.
            ResetSQLWhereAndJump(new SqlSugar.Expressionable<Book>().And(i => i.Title.Contains(param) || i.SubTitle.Contains(param) || i.Press.Contains(param)
                || i.Author.Contains(param) || i.Genre.Contains(param) || i.Translator.Contains(param) || i.Path.Contains(param) || i.Intro.Contains(param)));
        })).Value;
        #endregion
        #region 分页辅助

        public PaginationPageJumpHelper.SqlSugarJumpHelper<Book> PageJumpHelper { get; set; }

        public void Jump(int index)
        {
            PageJumpHelper.JumpShowWaitDialogAsync(index);
        }

        private void InitializePageJumpHelper()
        {
            // The first lambda rebuilds the query on every page load, ANDing the current filter
            // with a clause that hides private books while GlobalData.IsPrivateLock is set. It
            // then applies the configured sort. The page size is also read through a lambda, so
            // config changes apply on the next load.
            PageJumpHelper = new(() =>
            {
                return BookDb.GetQueryable()
                .Where(new Expressionable<Book>().And(SQLWhereExpression.ToExpression()).AndIF(GlobalData.IsPrivateLock, i => i.IsPrivate != true)
             .ToExpression())
                .OrderBy(GlobalData.OrderByConfig.OrderConfigBook.GetOrderByString());
            }
                , () => GlobalData.Config.BookOnceLoadNumber,
                Application.Current.MainWindow);

            // The property is an auto-property with no notification, so bindings learn of the new
            // helper here.
            OnPropertyChanged(nameof(PageJumpHelper));
        }

        /// <summary>
        /// 用于已有SQL中
        /// </summary>
        public Expressionable<Book> SQLWhereExpression { get; set; }

        /// <summary>
        /// 重设SQL过滤表达式，并刷新页面
        /// </summary>
        /// <param name="expressionable">如果为null，表达式将被设为 ID &gt; 0</param>
        public void ResetSQLWhereAndJump(Expressionable<Book> expressionable = null)
        {
            // The work is marshalled onto the UI thread, so callers on any thread can change the
            // filter safely.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Null becomes ID > 0, which keeps a real expression to combine in the helper's
                // query.
                SQLWhereExpression = expressionable == null ? new SqlSugar.Expressionable<Book>().And(i => i.ID > 0) : expressionable;
                Jump(1);
            });
        }
        #endregion
    }
}
