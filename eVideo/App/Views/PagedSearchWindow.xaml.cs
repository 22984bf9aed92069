/*
 * Search window that sets itself up once its content first renders. It gives itself a new dialog
 * token, builds a paged view model with that token, asks for page 1 and binds the view model.
 * After each page change, the result grid scrolls back to its first item.
 */
using HandyControl.Controls;
using HandyControl.Data;
using System;
using System.Windows;

namespace App.Views
{
    /// <summary>
    /// 分页搜索窗口
    /// </summary>
    public sealed partial class PagedSearchWindow : GlowWindow
    {
        private PagedListViewModel viewModel;

        public PagedSearchWindow()
        {
            InitializeComponent();
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            this.Title = "视频搜索";
            Dialog.SetToken(this, TokenFactory.GenerateHash());
            // The view model gets the token read back from the window, so both use the same value.
            viewModel = new PagedListViewModel(Dialog.GetToken(this));
            // The returned task is not awaited, so page 1 may still be loading when DataContext is
            // set.
            viewModel.PageJumpHelper.JumpPageAsync(1);
            this.DataContext = viewModel;
        }

        /// <summary>
        /// 翻页后回到列表顶部
        /// </summary>
        private void Pager_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            // An empty result list has no first item to scroll to, hence the count check.
            if (ResultGrid.Items.Count > 0)
            {
                ResultGrid.ScrollIntoView(ResultGrid.Items[0]);
            }
        }

        private void OpenPopupButton_Click(object sender, RoutedEventArgs e)
        {
            FilterPopup.IsOpen = true;
        }
    }
}
