/*
 * Photo album management window: once its content has rendered it creates a
 * PhotoAlbumManageViewModel bound to itself, requests page 1 and sets it as DataContext. Pager
 * events are forwarded to the view model's page command, after which the grid scrolls to its first
 * row.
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
    public partial class PhotoAlbumManageWindow : HandyControl.Controls.Window
    {
        public PhotoAlbumManageViewModel VM { get; set; }

        #region 构造


        public PhotoAlbumManageWindow() : base()
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            Title = "相册管理";
            VM = new(this);
            VM.JumpAsync(1);
            DataContext = VM;
        }

        #endregion

        #region 翻页导航
        private void UIPageNavi_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            // VM is created only on first render, so the null-conditional skips earlier pager
            // events.
            VM?.PageJumpHelper.PageUpdatedCmd.Execute(e);
            if (UIDataGrid.Items.Count > 0)
            {
                UIDataGrid.ScrollIntoView(UIDataGrid.Items[0]);
            }
        }

        #endregion
    }
}
