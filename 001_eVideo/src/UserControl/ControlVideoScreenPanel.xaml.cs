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
        UIStarSelect.Visibility = Visibility.Collapsed;
    }
}
