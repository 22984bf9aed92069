/*
 * Holds pager state for binding: item count, page count and current page, with the page size read
 * from a callback. Page count and page index become 1 when set or read as zero or negative. Writes
 * do not notify; RaiseUI copies PageIndexBeFore into PageIndex and then raises change
 * notifications for all three values at once.
 */
using GalaSoft.MvvmLight;
using System;
namespace eVideo.Tools.Helper.PaginationPageJumpHelper
{
    public class PageInfo : ViewModelBase
    {

        /// <summary>
        /// Public fields behind the properties; writing them directly skips the clamp to 1 until
        /// the value is read back through a property.
        /// </summary>
        public int _ItemCount;
        public int _PageCount;
        public int _PageIndex;

        /// <summary>
        /// Page to show next; RaiseUI copies it into PageIndex.
        /// </summary>
        private int pageIndexBeFore;

        /// <summary>
        /// 延迟加载当前页从哪开始
        /// </summary>
        private int lazyPageIndex = 1;
        /// <summary>
        /// 获取每页条数
        /// </summary>
        private Func<int> GetPageSizeFunc;


        public PageInfo(Func<int> GetPageSizeFunc)
        {
            this.GetPageSizeFunc = GetPageSizeFunc;
        }
        /// <summary>
        /// 记录数
        /// </summary>
        public int ItemCount
        { get 
            { 
                return _ItemCount; 
            }
          set 
            { 
                _ItemCount = value; 
            }
        }
        /// <summary>
        /// 页数
        /// </summary>
        public int PageCount { 
            get
            {
                return GetPageSizeWithDefaultOne(_PageCount);
            } 
            set { _PageCount = GetPageSizeWithDefaultOne(value);
            } 
        }

        public int PageSize
        {
            // The callback runs on every read, so a page size change shows up without rebuilding
            // this object.
            get { return GetPageSizeFunc.Invoke(); }
        }
        /// <summary>
        /// 当前页
        /// </summary>
        public int PageIndex
        {
            get
            {
                return GetPageSizeWithDefaultOne(_PageIndex);
            }
            set
            {
                _PageIndex = GetPageSizeWithDefaultOne(value);
            }
        }
        public int PageIndexBeFore { get => pageIndexBeFore; set => pageIndexBeFore = value; }

        /// <summary>
        /// Turns zero or negative values into 1: 0 and -3 become 1, 5 stays 5; used for both page
        /// count and page index.
        /// </summary>
        private int GetPageSizeWithDefaultOne(int index)
        {
            if(index <= 0)
            {
                return 1;
            }
            else
            {
                return index;
            }
        }
        /// <summary>
        /// 延迟加载当前页从哪开始
        /// </summary>
        public int LazyPageIndex { get => lazyPageIndex; set => lazyPageIndex = value; }
        /// <summary>
        /// 加载到当前显示的UI上面
        /// </summary>

        public void RaiseUI()
        {
            // Passing the raw field back through the setter clamps it (0 becomes 1). PageIndex
            // takes the staged PageIndexBeFore, and the three notifications then refresh bound
            // controls.
            this.PageCount = this._PageCount;
            this.ItemCount = this._ItemCount;
            this.PageIndex = this.PageIndexBeFore;
            RaisePropertyChanged("PageCount");
            RaisePropertyChanged("ItemCount");
            RaisePropertyChanged("PageIndex");
        }
    }
}
