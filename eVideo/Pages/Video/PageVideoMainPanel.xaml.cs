/*
 * Code-behind for a tabbed video page that hosts either a virtualized grid or a data grid of
 * videos, swapping between them when the view mode changes. Both views bind to the shared view
 * model's PageJumpHelper.Collection and hook their inner ScrollViewer to one scroll handler, which
 * drives lazy loading near the bottom. Buttons open popups for adding, sorting and screening.
 * Sorting or switching view resets to page 1 through the view model, while pagination only acts in
 * Pagination load mode. The navigation callback must run once before the view-mode handler will
 * jump to page 1.
 */
using System;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.ViewModel;
using HandyControl.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace eVideo.Pages;

/// <summary>
/// PageVideoMainPanel.xaml 的交互逻辑
/// </summary>
public partial class PageVideoMainPanel : HandyControl.Controls.SimplePanel, EControl.Controls.TabFrame.Interface.ITabPage
{
    string EControl.Controls.TabFrame.Interface.ITabPage.Name => "PageVideoMainPanel";
    /// <summary>
    /// Runs after each navigation to this tab: the background is reset every time, but the channel
    /// and saved view mode are applied only on the first call.
    /// </summary>
    Action<object> EControl.Controls.TabFrame.Interface.ITabPage.NavigateContinueWithInvoke
    {
        get
        {
            return (p) =>
            {
                GlobalData.SetMainWindowBackgroud(@"", true, false);
                if (!IsInitalized)
                {
                    ViewModelLocator.Instance.PageVideoMainPanelViewModel.SetCurrentChannel("全部影片");
                    this.UIViewModeSelector.ViewMode=GlobalData.Config.VideoViewMode;
                    // Set after ViewMode is assigned, so the page-1 jump at the end of
                    // UIViewModeSelector_ViewModeChanged stays off until this first setup
                    // finishes.
                    IsInitalized = true;
                }
            };
        }
    }

    private bool IsInitalized;
    public PageVideoMainPanel()
    {
        InitializeComponent();
    }



    /// <summary>
    /// Rebuilds the content control for the new view mode; past page 1 the collection is cleared
    /// first so the new view does not render stale later pages.
    /// </summary>
    private void UIViewModeSelector_ViewModeChanged(object sender, RoutedEventArgs e)
    {
        if (ViewModelLocator.Instance.PageVideoMainPanelViewModel.PageJumpHelper.PageInfo.PageIndex > 1)
        {
            ViewModelLocator.Instance.PageVideoMainPanelViewModel.PageJumpHelper.Collection.Clear();
        }
        //remove
        this.UIVideoContent.Content = null;
        {
            switch (UIViewModeSelector.ViewMode)
            {
                case ViewMode.Grid:
                    {
                        UserControl.VirtualizingItemsControl uC = new();
                        // The binding path is resolved against the inherited DataContext, so the
                        // view model must expose PageJumpHelper.
                        uC.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(@"PageJumpHelper.Collection") { IsAsync = true });
                        uC.ItemTemplate = new(typeof(UserControl.VideoViewItem))
                        {
                            VisualTree = new(typeof(UserControl.VideoViewItem))
                        };
                        // The ScrollViewer only exists once the template is applied, so the scroll
                        // hook is attached on Loaded.
                        uC.Loaded += (o, a) =>
                        {
                            EControl.Tools.Helper.VisualHelper.GetChild<ScrollViewer>(uC).ScrollChanged += PageVideoMainPanel_ScrollChanged;
                        };

                        this.UIVideoContent.Content = uC;
                        break;
                    }
                case ViewMode.List:
                    {
                        UserControl.VideoDataGrid uC = new();
                        uC.Loaded += (o, b) =>
                        {
                            var scrollViewer = EControl.Tools.Helper.VisualHelper.GetChild<ScrollViewer>(uC);
                            if (scrollViewer != null)
                            {
                                scrollViewer.ScrollChanged += PageVideoMainPanel_ScrollChanged;
                            }
                            else
                            {
                                throw new Exception();
                            }
                        };

                        this.UIVideoContent.Content = uC;
                        break;
                    }
            }
        }

        // Reloads from page 1 when the cleared collection was showing a later page.
        if (IsInitalized && ViewModelLocator.Instance.PageVideoMainPanelViewModel.PageJumpHelper.PageInfo.PageIndex > 1)
        {
            ViewModelLocator.Instance.PageVideoMainPanelViewModel.JumpAsync(1);
        }
    }


    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
    }

    /// <summary>
    /// Together with autoJumpDeltaValue, tracks arrivals at the top of the scroll range: reaching
    /// the top with the lock set clears both, and reaching it with a delta of 1 sets the lock.
    /// </summary>
    private bool autoJumpToUpLock = false;
    private int autoJumpDeltaValue { get; set; }

    private void PageVideoMainPanel_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        var vewviewer = sender as ScrollViewer;
        if (vewviewer is not null)
        {
            if (e.VerticalOffset <= 0)
            {
                if (autoJumpToUpLock)
                {
                    autoJumpDeltaValue = 0;
                    autoJumpToUpLock = false;
                }
                if (autoJumpDeltaValue == 1)
                {
                    autoJumpToUpLock = true;
                }
                return;
            }
            // When all content fits in the viewport there is nothing to scroll, so no lazy load is
            // triggered.
            if (vewviewer.ViewportHeight >= vewviewer.ExtentHeight)
            {
                return;
            }
            if (GlobalData.Config.VideoMainPageLoadMode == Data.Enum.Base.VideoMainPageLoadMode.LazyLoad)
            {
                // Loads more once the bottom edge is within 50 units of the end; for example, an
                // offset of 900 with a viewport of 560 reaches an extent of 1500.
                if ((vewviewer.VerticalOffset + vewviewer.ViewportHeight + 50) >= vewviewer.ExtentHeight)
                {
                    // Skips when nothing is loaded yet or a jump is already running, so repeated
                    // scroll events do not start overlapping loads.
                    if (ViewModelLocator.Instance.PageVideoMainPanelViewModel.PageJumpHelper.Collection.Count == 0
                        || ViewModelLocator.Instance.PageVideoMainPanelViewModel.PageJumpHelper.IsJumping)
                    {
                        return;
                    }
                    if (ViewModelLocator.Instance.PageVideoMainPanelViewModel.PageJumpHelper.CanLazyLoad)
                    {
                        ViewModelLocator.Instance.PageVideoMainPanelViewModel.JumpLazyLoadAsync();
                        // Checks the bottom margin up to three times and, while still inside it,
                        // requests an offset 30 units higher so the view moves off the trigger
                        // zone.
                        for (int i = 0; i < 3; i++)
                        {
                            if ((vewviewer.VerticalOffset + vewviewer.ViewportHeight + 50) >= vewviewer.ExtentHeight)
                            {
                                vewviewer.ScrollToVerticalOffset(vewviewer.VerticalOffset - 30);
                            }
                        }



                    }
                }
            }
        }
    }

    private void UIAddVideoBtn_Click(object sender, RoutedEventArgs e)
    {
        if (GlobalData.IsLockOnlyPlayAndTips())
        {
            return;
        }
        UIAddVideoPop.IsOpen = true;
    }

    /// <summary>
    /// Page changes are ignored in lazy-load mode; in Pagination mode the new page is loaded and
    /// the list is scrolled to the top.
    /// </summary>
    private void UIPagination_PageUpdated(object sender, FunctionEventArgs<int> e)
    {
        if (GlobalData.Config.VideoMainPageLoadMode == Data.Enum.Base.VideoMainPageLoadMode.Pagination)
        {
            ViewModelLocator.Instance.PageVideoMainPanelViewModel.PageJumpHelper.PageUpdatedCmd.Execute(e);
            SetMainVideoScrollToTop();
        }
    }

    /// <summary>
    /// 切换影视频道
    /// </summary>
    private void UIChannelItem_Click(object sender, RoutedEventArgs e)
    {
        // Senders whose DataContext is not a VideoChannel are ignored.
        if ((sender as FrameworkElement)?.DataContext is Data.Model.VideoChannel channel)
        {
            ViewModelLocator.Instance.PageVideoMainPanelViewModel.SetCurrentChannel(channel.Name);
        }
    }

    private void OpenBtnContextMenu_Click(object sender, RoutedEventArgs e)
    {
        (sender as System.Windows.Controls.Button).ContextMenu.IsOpen = true;
    }

    private void UIGotoTop_Click(object sender, RoutedEventArgs e)
    {
        SetMainVideoScrollToTop();
    }

    public void SetMainVideoScrollToTop()
    {
        // Finds the first ScrollViewer inside the current content; with no content yet the null
        // result makes this a no-op.
        ScrollViewer? sc = EControl.Tools.Helper.VisualHelper.GetChild<ScrollViewer>(UIVideoContent);
        sc?.ScrollToTop();
    }

    private void UISortBtn_Click(object sender, RoutedEventArgs e)
    {
        UISortPopup.IsOpen = true;
    }

    private void UISelectOrder_Click(object sender, RoutedEventArgs e)
    {
        var config = GlobalData.OrderByConfig.OrderConfigVideo;
        var field = (string)((FrameworkElement)sender).Tag;
        // Clicking the field that is already sorted descending switches it to ascending; any other
        // click sorts descending, e.g. field A at Desc becomes A at Asc, then a click on B gives B
        // at Desc.
        config.OrderByType = config.OrderField == field && config.OrderByType == SqlSugar.OrderByType.Desc ? SqlSugar.OrderByType.Asc : SqlSugar.OrderByType.Desc;
        config.OrderField = field;
        UISortPopup.IsOpen = false;
        // The new ordering is applied by reloading from page 1.
        ViewModelLocator.Instance.PageVideoMainPanelViewModel.JumpAsync(1);
    }

    private void UIScreenBtn_Click(object sender, RoutedEventArgs e)
    {
        UIScreenPopup.IsOpen = true;
    }
}
