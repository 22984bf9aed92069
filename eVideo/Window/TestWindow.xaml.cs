/*
 * Bare window whose only handler, Button_Click, has an empty body.
 */
using System.Windows;

namespace eVideo.Window
{
    /// <summary>
    /// TestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TestWindow : System.Windows.Window
    {
        public TestWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
