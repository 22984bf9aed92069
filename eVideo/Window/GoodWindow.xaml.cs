/*
 * Code-behind for GoodWindow, a WPF window whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Window
{
    /// <summary>
    /// GoodWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GoodWindow : System.Windows.Window
    {
        public GoodWindow()
        {
            InitializeComponent();
        }
    }
}
