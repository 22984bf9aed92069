/*
 * Code-behind for a person list tab page: it sizes the grid, forwards pagination, opens filter and
 * sort popups, and leaves data loading to the view model from ViewModelLocator. On navigation it
 * resets the main window background and loads page 1 only when nothing is loaded yet. A sort
 * choice is written to the shared global person order config and then reloads from page 1. The two
 * public control fields are set by their Initialized handlers, so they stay null until XAML
 * creates those controls.
 */
using EControl.Tools.Helper;
using eVideo.Data;
using eVideo.UserControl;
using eVideo.ViewModel;
using HandyControl.Controls;
using HandyControl.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
namespace eVideo.Pages
{
    public partial class PagePersonMainPanel : SimplePanel, EControl.Controls.TabFrame.Interface.ITabPage
    {
        string EControl.Controls.TabFrame.Interface.ITabPage.Name { get { return "PagePersonMainPanel"; } }

        public HandyControl.Controls.ScrollViewer MainVideoScrollviewer;
        public UniformGrid MainVideoCollectionPanel;

        /// <summary>
        /// A new delegate is built on each read. If the collection is empty, the first load is
        /// triggered; a page that is already loaded stays on its current page.
        /// </summary>
        Action<object> EControl.Controls.TabFrame.Interface.ITabPage.NavigateContinueWithInvoke
        {
            get
            {
                void fun(object p)
                {
                    GlobalData.SetMainWindowBackgroud("", true, false);

                    if (ViewModelLocator.Instance.PagePersonMainPanel.PageJumpHelper.Collection.Count == 0)
                        ViewModelLocator.Instance.PagePersonMainPanel.Jump(1);
                }
                return new Action<object>(fun);
            }
        }

        public PagePersonMainPanel()
        {
            InitializeComponent();
        }
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The filter panel is created here, after InitializeComponent has built the XAML
            // content.
            this.UIVideoScreenWherePanel.Content = new eVideo.UserControl.ControlPersonWhereScreenPanel();
        }
        /// <summary>
        /// Fits as many 185-wide columns as the width allows, rounding down: a width of 800 gives
        /// floor(4.32) = 4 columns.
        /// </summary>
        private void UniformGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            (sender as UniformGrid).Columns = (int)Math.Floor(e.NewSize.Width / 185);
        }

        private void Pagination_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            // Passes the event args unchanged to the view model's command.
            ViewModelLocator.Instance.PagePersonMainPanel.PageJumpHelper.PageUpdatedCmd.Execute(e);
        }
        //人员-综合
        private void UIMainVideoScrollviewer_Initialized(object sender, EventArgs e)
        {
            MainVideoScrollviewer = sender as HandyControl.Controls.ScrollViewer;
        }
        //人员-视图
        private void UIVideoCollectionPanel_Initialized(object sender, EventArgs e)
        {
            MainVideoCollectionPanel = sender as UniformGrid;
        }

        /// <summary>
        /// 打开自定义筛选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIOpenWhereScreenPanelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.UIWhereScreenPanelPopup.IsOpen = true;
        }

        private void UIGotoTop_Click(object sender, RoutedEventArgs e)
        {
            SetMainVideoScrollToTop();
        }

        public void SetMainVideoScrollToTop()
        {
            // Scrolls the first inner WPF ScrollViewer found in the items control, not
            // MainVideoScrollviewer; nothing happens if none is found.
            VisualHelper.GetChild<System.Windows.Controls.ScrollViewer>(UIVirtualItemsControls)?.ScrollToTop();
        }

        private void UISortBtn_Click(object sender, RoutedEventArgs e)
        {
            UISortPopup.IsOpen = true;
        }

        /// <summary>
        /// 选择排序字段（再次选择同一字段时切换升序/降序）
        /// </summary>
        private void UISelectOrder_Click(object sender, RoutedEventArgs e)
        {
            var config = GlobalData.OrderByConfig.OrderConfigPerson;
            var field = (string)((FrameworkElement)sender).Tag;
            // A new field always starts descending. Picking the current field again turns Desc
            // into Asc and anything else back into Desc: Name gives Desc, Name again gives Asc,
            // then Desc.
            config.OrderByType = config.OrderField == field && config.OrderByType == SqlSugar.OrderByType.Desc ? SqlSugar.OrderByType.Asc : SqlSugar.OrderByType.Desc;
            config.OrderField = field;
            UISortPopup.IsOpen = false;
            // Restarts at page 1 so the new order applies from the first result.
            ViewModelLocator.Instance.PagePersonMainPanel.Jump(1);
        }
    }
}
