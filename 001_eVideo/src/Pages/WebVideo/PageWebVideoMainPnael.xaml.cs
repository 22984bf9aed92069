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
/// Interaction logic for PageWebVideoMainPnael.xaml
/// </summary>
public partial class PageWebVideoMainPanel : HandyControl.Controls.SimplePanel, ITabPage
{
    public PageWebVideoMainPanel()
    {
        InitializeComponent();
    }

    #region ITabPage
    string ITabPage.Name => "PageWebVideoMainPnael";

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
    }

    private void UIGotoTop_Click(object sender, RoutedEventArgs e)
    {
        SetMainVideoScrollToTop();
    }

    public void SetMainVideoScrollToTop()
    {
        VisualHelper.GetChild<ScrollViewer>(UIVirtualItemsControls)?.ScrollToTop();
    }

    private void UISortBtn_Click(object sender, RoutedEventArgs e)
    {
        UISortPopup.IsOpen = true;
    }
}
