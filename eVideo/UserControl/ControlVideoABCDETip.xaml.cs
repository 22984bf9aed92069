/*
 * Code-behind that does nothing beyond loading its XAML layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace eVideo.UserControl;

/// <summary>
/// ControlVideoABCDETip.xaml 的交互逻辑
/// </summary>
public partial class ControlVideoABCDETip
{
    public ControlVideoABCDETip()
    {
        InitializeComponent();
    }
}
