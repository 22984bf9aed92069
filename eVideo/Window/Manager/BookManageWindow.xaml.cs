/*
 * Book management window: on first render it puts a ControlBookWhereScreenPanel into the filter
 * host, creates the BookManageViewModel, loads page 1 and binds to it. Pager changes go to the
 * view model and return the grid to its top. The button handlers only open popups or hide the
 * batch-edit area through the view model.
 */
using eVideo.Data;
using eVideo.Pages.ViewModel;
using eVideo.UserControl;
using HandyControl.Controls;
using HandyControl.Data;
using System;
using System.Windows;
using System.Windows.Controls;


namespace eVideo.Window
{
    /// <summary>
    /// 图书管理窗口
    /// </summary>
    public partial class BookManageWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// ViewModel
        /// </summary>
        BookManageViewModel VM;

        public BookManageWindow() : base()
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            Title = "图书管理";
            // The filter panel is placed before the view model is built, so it is already present
            // when page 1 is requested.
            UIVideoScreenWherePanel.Content = new ControlBookWhereScreenPanel();
            VM = new(this);
            // This window loads its first page with Jump, where the other manager windows call
            // JumpAsync.
            VM.Jump(1);
            DataContext = VM;
        }

        /// <summary>
        /// 翻页导航
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIPageNavi_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            VM?.PageJumpHelper.PageUpdatedCmd.Execute(e);
            // The count check avoids reading Items[0] when the new page has no rows.
            if (UIDataGrid.Items.Count > 0)
            {
                UIDataGrid.ScrollIntoView(UIDataGrid.Items[0]);
            }
        }


        /// <summary>
        /// 取消批量编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UICanceBatchEditBtn_Click(object sender, RoutedEventArgs e)
        {
            // This dereferences VM without a null check, so it depends on OnContentRendered having
            // already created it.
            VM.UIBatchEditVideoVisibility = Visibility.Collapsed;
        }


        private void UIOpenVideoWhereScreenPanelBtn_Click(object sender, RoutedEventArgs e)
        {
            UIVideoWhereScreenPanelPopup.IsOpen = true;
        }


        /// <summary>
        /// 打开设置为选项窗口
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UISetAsBtn_Click(object sender, RoutedEventArgs e)
        {
            UISetAsBtnPop.IsOpen = true;
        }
    }
}
