/*
 * Code-behind for a tab page that lists web videos with paging, sorting, a scroll-to-top button
 * and navigation to a details page. Each time the tab is navigated to, it resets the main window
 * background and loads page 1 if the view model holds no items yet. Pager events go to the view
 * model's page helper. A sort change updates the shared web-video order config and reloads from
 * page 1. Clicking an item, or its details menu entry, opens the details tab with that video's ID.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EControl.Controls.TabFrame.Interface;
using EControl.Tools.Helper;
using eVideo.Data;
using eVideo.ViewModel;
using HandyControl.Data;
using WpfToolkit.Controls;

namespace eVideo.Pages;

/// <summary>
/// Interaction logic for PageWebVideoMainPanel.xaml
/// </summary>
public partial class PageWebVideoMainPanel : HandyControl.Controls.SimplePanel, ITabPage
{
    public PageWebVideoMainPanel()
    {
        InitializeComponent();
    }

    #region ITabPage
    string ITabPage.Name => "PageWebVideoMainPnael";

    /// <summary>
    /// Runs after navigation reaches this tab; because page 1 is loaded only when the collection is
    /// empty, returning to the tab keeps the page already shown.
    /// </summary>
    Action<object?> ITabPage.NavigateContinueWithInvoke
    {
        get
        {
            return new Action<object?> (p =>
            {
                GlobalData.SetMainWindowBackgroud("", true, false);
                if (ViewModelLocator.Instance.PageWebVideoMainPanelViewModel.PageJumpHelper.Collection.Count == 0)
                {
                    ViewModelLocator.Instance.PageWebVideoMainPanelViewModel.Jump(1);
                }
            });
        }
    }

    #endregion

    private void Pagination_PageUpdated(object sender, FunctionEventArgs<int> e)
    {
        // The pager's event args, which carry the page number, go straight to the helper's
        // command.
        ViewModelLocator.Instance.PageWebVideoMainPanelViewModel.PageJumpHelper.PageUpdatedCmd.Execute(e);
    }

    private void UIGotoTop_Click(object sender, RoutedEventArgs e)
    {
        SetMainVideoScrollToTop();
    }

    public void SetMainVideoScrollToTop()
    {
        // Scrolls the first ScrollViewer found inside the items control; if none is found, nothing
        // happens.
        VisualHelper.GetChild<ScrollViewer>(UIVirtualItemsControls)?.ScrollToTop();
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
        var config = GlobalData.OrderByConfig.OrderConfigWebVideo;
        var field = (string)((FrameworkElement)sender).Tag;
        // The field is compared before it is overwritten below. Picking the current field while it
        // is Desc gives Asc; every other case, including a new field, gives Desc.
        config.OrderByType = config.OrderField == field && config.OrderByType == SqlSugar.OrderByType.Desc ? SqlSugar.OrderByType.Asc : SqlSugar.OrderByType.Desc;
        config.OrderField = field;
        UISortPopup.IsOpen = false;
        // The sort config changed, so results reload from page 1.
        ViewModelLocator.Instance.PageWebVideoMainPanelViewModel.Jump(1);
    }

    /// <summary>
    /// 单击网络视频：打开详情页
    /// </summary>
    private void UIWebVideoItem_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        OpenDetails(sender);
    }

    private void UIWebVideoItemDetailsMenu_Click(object sender, RoutedEventArgs e)
    {
        OpenDetails(sender);
    }

    /// <summary>
    /// 打开网络视频详情页（参数为视频ID）
    /// </summary>
    private static void OpenDetails(object sender)
    {
        // Senders whose DataContext is not a WebVideo are ignored.
        if ((sender as FrameworkElement)?.DataContext is Server.Models.WebVideo video)
        {
            GlobalTabPage.Instance.NavigatePage(GlobalTabPage.Instance.WebVideoDetailsInfoPage, video.ID);
        }
    }
}
