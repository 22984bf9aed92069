/*
 * Code-behind for a panel that shows the UIStarSelect star picker while the pointer is over the
 * Rate element. Each value picked there is passed to SetVideoRatingByEventCommand on the
 * DataContext. If the DataContext is null or is not a PageVideoMainPanelViewModel, the value is
 * silently dropped.
 */
using eVideo.Pages.ViewModel;
using eVideo.Tools;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace eVideo.UserControl;

/// <summary>
/// ControlVideoScreenPanel.xaml 的交互逻辑
/// </summary>
public partial class ControlVideoScreenPanel : HandyControl.Controls.SimplePanel
{
    public ControlVideoScreenPanel()
    {
        InitializeComponent();

    }

    private void Rate_MouseEnter(object sender, MouseEventArgs e)
    {
        UIStarSelect.Visibility = Visibility.Visible;

    }

    private void Rate_MouseLeave(object sender, MouseEventArgs e)
    {
        // Collapsed releases the picker's layout space, so the panel shrinks back once the pointer
        // leaves.
        UIStarSelect.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// 按星级筛选：评分不低于所选星级
    /// </summary>
    private void UIStarSelect_ValueChanged(object sender, HandyControl.Data.FunctionEventArgs<double> e)
    {
        (DataContext as PageVideoMainPanelViewModel)?.SetVideoRatingByEventCommand.Execute(e);
    }
}
