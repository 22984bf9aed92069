/*
 * Album management window: after its content first renders it builds an AlbumManageViewModel
 * around itself, requests page 1 and makes it the DataContext. Pager page changes then go to the
 * view model's page command, and the grid scrolls back to its first row.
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
    public partial class AlbumManageWindow : HandyControl.Controls.Window
    {
        public AlbumManageViewModel VM { get; set; }

        #region 构造


        public AlbumManageWindow() : base()
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            Title = "专辑管理";
            VM = new(this);
            VM.JumpAsync(1);
            DataContext = VM;
        }

        #endregion

        #region 翻页导航
        private void UIPageNavi_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            // VM stays null until first render, so the null-conditional ignores pager events
            // raised before then.
            VM?.PageJumpHelper.PageUpdatedCmd.Execute(e);
            if (UIDataGrid.Items.Count > 0)
            {
                UIDataGrid.ScrollIntoView(UIDataGrid.Items[0]);
            }
        }

        #endregion
    }
}
