// 调用方把 PaginationPageJumpHelper 当作类型来限定（PaginationPageJumpHelper.SqlSugarJumpHelper<T>），它是命名空间，用别名接上
global using PaginationPageJumpHelper = eVideo.Tools.Helper.PaginationPageJumpHelper;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EControl.Controls;
using HandyControl.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace eVideo.Tools.Helper.PaginationPageJumpHelper
{
    /// <summary>
    /// Pages items of T into a bound Collection. Subclasses supply GetPage, which also refreshes
    /// PageInfo's item and page counts. A jump replaces the content with one page, while lazy
    /// loading on scroll appends the next page, and IsJumping stops loads from overlapping.
    /// </summary>
    public abstract class PaginationPageJumpBase<T> : ObservableObject
    {
        public abstract IEnumerable<T> GetPage(int index);

        public FrameworkElement View { get; }


        /// <summary>
        /// This lock is registered with WPF for each new Collection and held while a background
        /// task adds items, so bindings can read the collection while it is being filled.
        /// </summary>
        readonly object _Lock_Collection = new object();
        public PaginationPageJumpBase(Func<int> getPageSizeFunc, FrameworkElement view)
        {
            PageInfo = new PageInfo(getPageSizeFunc);
            Collection = new();
            View = view;

            AutoClearMemory.InitalizeAutoClearMemory(true, 600000000L);
        }
        /// <summary>
        /// 页面相关的数据
        /// </summary>
        public PageInfo PageInfo { get; set; }

        private bool _IsJumping;

        public bool IsJumping
        {
            get => _IsJumping;
            set
            {
                _IsJumping = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<T> _Collection;
        /// <summary>
        /// If set value,must showPageCode
        /// </summary>
        public ObservableCollection<T> Collection
        {
            get => _Collection ??= new ObservableCollection<T>();
            set
            {
                _Collection = value;
                //run on Ui background thread
                BindingOperations.DisableCollectionSynchronization(Collection);
                BindingOperations.EnableCollectionSynchronization(Collection, _Lock_Collection);

                OnPropertyChanged();
            }
        }





        #region JumpEvent
        public async Task<bool> JumpAsync(int index)
        {
            if (IsJumping) return false;
            // PageCount is set by the previous GetPage, so this check uses the count from the last
            // load.
            if (index > PageInfo.PageCount) return false;

            IsJumping = true;
            // Runs synchronously on the UI thread: the before-jump callback, then the old items
            // are cleared and a new collection is set, which raises PropertyChanged so bindings
            // switch to it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ContinueWithByJumpBefore?.Invoke();
                Collection?.Clear();
                Collection = null;
                Collection = new ObservableCollection<T>();
            });

            // The page is fetched on the calling thread; only adding the items runs in the
            // background.
            IEnumerable<T> collection =
            GetPageByPageIndex(index);

            await BeginAddCollectionAsync(collection).ConfigureAwait(false);


            return true;
        }

        private async Task<bool> JumpLazyLoad()
        {
            if (IsJumping) return false;
            // LazyPageIndex is the last page appended; with PageCount 3 and LazyPageIndex 3, 4 > 3
            // ends lazy loading.
            if (PageInfo.LazyPageIndex + 1 > PageInfo.PageCount) return false;
            IsJumping = true;

            PageInfo.LazyPageIndex++;

            // Unlike JumpAsync, the existing collection is kept, so the next page is appended to
            // it.
            ContinueWithByJumpBefore?.Invoke();

            IEnumerable<T> collection = GetPageByPageIndex(PageInfo.LazyPageIndex);//获取数据源

            if (Collection is null)
                Collection = new ObservableCollection<T>();

            await BeginAddCollectionAsync(collection).ConfigureAwait(false);

            return true;
        }
        /// <summary>
        /// 后台加载页面资源
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        private async Task BeginAddCollectionAsync(IEnumerable<T> resource)
        {
            // Items are added on a thread-pool thread under the lock; ContinueWithByJumpingAddItem
            // also runs there, once for each item.
            await Task.Run(() =>
            {
                lock (_Lock_Collection)
                {
                    foreach (var item in resource)
                    {
                        //must sync 
                        Collection.Add(item);
                        ContinueWithByJumpingAddItem?.Invoke(item);
                    }

                }

            });

            resource = null;

            AutoClearMemory.ClearMemory();

            // IsJumping is cleared only after every item is added, which reopens both the jump
            // path and the lazy-load path.
            IsJumping = false;

            PageInfo.RaiseUI();
        }

        public async void JumpShowWaitDialogAsync(int index)
        {
            // A loading dialog covers View until the jump ends; ContinueWithByJumped receives
            // false when the jump was refused.
            Dialog dialog = Dialog.Show(View, new eVideo.UserControl.Dialogs.Controls.LoadingCircleDialog());

            bool value = await JumpAsync(index);

            ContinueWithByJumped?.Invoke(value);

            dialog.Close();
        }

        public async void JumpLazyLoadShowWaitDialogAsync()
        {
            if (IsJumping) return;
            if (CanLazyLoad == false) return;
            // These checks repeat those in JumpLazyLoad so that no dialog opens when no page would
            // load; CanLazyLoad compares PageIndex, not LazyPageIndex, with PageCount.
            if (PageInfo.LazyPageIndex + 1 > PageInfo.PageCount) return;

            Dialog dialog = Dialog.Show(View, new eVideo.UserControl.Dialogs.Controls.LoadingCircleDialog());

            bool value = await JumpLazyLoad();

            ContinueWithByJumped?.Invoke(value);

            dialog.Close();
        }


        private IEnumerable<T> GetPageByPageIndex(int index)
        {
            SetPageindex(index);

            IEnumerable<T> collection = GetPage(index);

            // Raised after GetPage so the UI shows the counts that GetPage has just filled in.
            PageInfo.RaiseUI();

            return collection;
        }

        /// <summary>
        /// Only page 1 resets PageIndex and LazyPageIndex; any other index only records
        /// PageIndexBeFore.
        /// </summary>
        internal void SetPageindex(int index)
        {
            if (index == 1)
            {
                PageInfo.PageIndex = PageInfo.LazyPageIndex = 1;
            }

            PageInfo.PageIndexBeFore = index;

            IsJumping = true;
        }


        /// <summary>
        /// The before callback runs ahead of the content being replaced or appended, and the jumped
        /// callback receives the load result.
        /// </summary>
        public Action ContinueWithByJumpBefore { get; set; }
        public Action<bool> ContinueWithByJumped { get; set; }

        public Action<T> ContinueWithByJumpingAddItem { get; set; }
        #endregion

        #region 滚轮事件
        /// <summary>
        /// 滚轮的滚动触发事件是否已锁
        /// </summary>
        bool ScrollLazyLoadLock { get; set; }

        public bool CanLazyLoad => PageInfo.PageIndex < PageInfo.PageCount;

        /// <summary>
        /// Meant for a ScrollViewer's PreviewMouseWheel; it reacts only to downward wheel ticks and
        /// only when the content is taller than the viewport.
        /// </summary>
        public void ScrollAutoLoadNextPage_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
                return;

            if (sender is not ScrollViewer sender_this) return;

            if (sender_this.ViewportHeight >= sender_this.ExtentHeight)
                return;

            // Fires within 50 units of the bottom: with an extent of 1000, a viewport of 400 and
            // an offset of 560, the sum 1010 reaches 1000.
            if (sender_this.VerticalOffset + sender_this.ViewportHeight + 50 >= sender_this.ExtentHeight)
            {
                if (ScrollLazyLoadLock || sender_this.VerticalOffset == 0 ||
                    Collection.Count == 0 || IsJumping == true) return;

                if (CanLazyLoad == true)
                {

                    // The async void call returns at its first await, after JumpLazyLoad has set
                    // IsJumping, so that flag rather than this lock blocks repeated loads.
                    ScrollLazyLoadLock = true;
                    JumpLazyLoadShowWaitDialogAsync();
                    ScrollLazyLoadLock = false;

                    //Fix bug ScrollViewer Can load two page at oncec
                    for (int i = 0; i < 3; i++)
                    {
                        // On each of three passes that is still inside the trigger zone, the view
                        // moves up 30 units, up to 90 units in all.
                        if (sender_this.VerticalOffset + sender_this.ViewportHeight + 50 >= sender_this.ExtentHeight)
                        {
                            sender_this.ScrollToVerticalOffset(sender_this.VerticalOffset - 30);
                        }
                    }
                }
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// 跳转到任意页数
        /// </summary>
        public RelayCommand<FunctionEventArgs<int>> PageUpdatedCmd => new(PageUpdated);


        private void PageUpdated(FunctionEventArgs<int> info)
        {
            // A request for page 1 is ignored when page 1 was also the last page requested.
            if (info.Info == 1 && PageInfo.PageIndexBeFore == 1)
                return;

            JumpShowWaitDialogAsync(info.Info);
        }
        #endregion
    }

    public class SqlSugarJumpHelper<T> : PaginationPageJumpBase<T>
    {

        private Func<SqlSugar.ISugarQueryable<T>> GetQueryableBaseSourceFunc;
        public SqlSugarJumpHelper(Func<SqlSugar.ISugarQueryable<T>> getQueryableBaseSourceFunc, Func<int> getPageSizeFunc, FrameworkElement view) : base(getPageSizeFunc, view)
        {
            GetQueryableBaseSourceFunc = getQueryableBaseSourceFunc;
        }

        public override IEnumerable<T> GetPage(int index)
        {
            // The factory is called for every page, so each page starts from a fresh queryable;
            // ToPageList writes the total item and page counts into PageInfo's fields by
            // reference.
            return GetQueryableBaseSourceFunc.Invoke().ToPageList(index, PageInfo.PageSize, ref PageInfo._ItemCount, ref PageInfo._PageCount);
        }
    }

    /// <summary>
    /// 内存集合的分页跳转：每次跳转时取数据源，按页大小取出该页
    /// </summary>
    public class CollectionSourceJumpHelper<T> : PaginationPageJumpBase<T>
    {
        private Func<IEnumerable<T>> GetSourceFunc;
        public CollectionSourceJumpHelper(Func<IEnumerable<T>> getSourceFunc, Func<int> getPageSizeFunc, FrameworkElement view) : base(getPageSizeFunc, view)
        {
            GetSourceFunc = getSourceFunc;
        }

        public override IEnumerable<T> GetPage(int index)
        {
            // The source is read again on every jump, and a null source counts as empty.
            List<T> source = GetSourceFunc.Invoke()?.ToList() ?? new List<T>();
            int pageSize = Math.Max(1, PageInfo.PageSize);
            PageInfo._ItemCount = source.Count;
            // The page count rounds up: 23 items with a page size of 10 gives (23 + 9) / 10 = 3.
            PageInfo._PageCount = (source.Count + pageSize - 1) / pageSize;
            // An index below 1 is treated as 1; page 3 of 23 items skips 20 and takes 3, and
            // ToList fixes the page before the background task enumerates it.
            return source.Skip((Math.Max(1, index) - 1) * pageSize).Take(pageSize).ToList();
        }
    }
}
