/*
 * Person management window: on first render it registers itself as a dialog host under a shared
 * token and builds the PersonManageViewModel. It then turns on ordering for the query helper,
 * loads page 1 and binds to it. Pager changes go to the view model's page command and scroll the
 * grid back to its first row.
 */
using eVideo.Data;
using eVideo.Pages.ViewModel;
using HandyControl.Controls;
using HandyControl.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace eVideo.Window
{
    ///<summary>
    /// 明星管理界面
    /// </summary>
    public partial class PersonManageWindow : HandyControl.Controls.Window
    {
        private PersonManageViewModel VM;
        public PersonManageWindow() : base()
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            //绑定token，该消息Dialog可见
            Title = "明星管理";
            // HandyControl dialogs shown with GlobalConstValue.RandomToken are hosted by the
            // element holding that token, here this window.
            Dialog.SetToken(this, GlobalConstValue.RandomToken);
            VM = new(this);
            //排序命令按 ID 升序/降序
            VM.QueryPersonHelper.IsOrder = true;
            // IsOrder is set before this first request, so page 1 is already queried with ordering
            // on.
            VM.JumpAsync(1);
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
            // The handler only opens the popup; the choices inside it are handled elsewhere.
            UISetAsBtnPop.IsOpen = true;
        }
    }
}
