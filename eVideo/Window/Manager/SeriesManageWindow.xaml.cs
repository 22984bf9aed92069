/*
 * Series management window: after first render it builds a SeriesManageViewModel, turns on
 * ordering for its query helper, loads page 1 and binds the window to it. Pager changes run the
 * view model's page command and then return the grid to its first row. The set-as button only
 * opens a popup.
 */
using eVideo.Data;
using eVideo.Pages.ViewModel;
using HandyControl.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace eVideo.Window
{
    public partial class SeriesManageWindow : HandyControl.Controls.Window
    {
        public SeriesManageViewModel VM { get; set; }

        #region 构造


        public SeriesManageWindow() : base()
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            Title = "系列管理";
            VM = new(this);
            //排序命令按 ID 升序/降序
            VM.QueryHelper.IsOrder = true;
            // The ordering flag is set before this call, so the first page already comes back
            // ordered; the call is not awaited, so DataContext is assigned without waiting for the
            // load.
            VM.JumpAsync(1);
            DataContext = VM;
        }

        #endregion

        #region 翻页导航
        private void UIPageNavi_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            VM?.PageJumpHelper.PageUpdatedCmd.Execute(e);
            // Items[0] is read only when the page has rows, since indexing an empty grid would
            // throw.
            if (UIDataGrid.Items.Count > 0)
            {
                UIDataGrid.ScrollIntoView(UIDataGrid.Items[0]);
            }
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

        #endregion
    }
}
