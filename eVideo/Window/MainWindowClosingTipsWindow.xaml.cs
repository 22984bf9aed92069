/*
 * Asks how closing the main window should behave. It either hides the main window or exits the
 * application, and it can save that choice as the default close mode.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Window
{
    /// <summary>
    /// MainWindowClosingTipsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowClosingTipsWindow : HandyControl.Controls.Window
    {
        public MainWindowClosingTipsWindow()
        {
            InitializeComponent();
        }

        private void UIEnter_Click(object sender, RoutedEventArgs e)
        {
            // Saves the choice only when UINoTips is checked. If neither option is checked,
            // nothing is saved and the dialog stays open.
            if (UINoTips.IsChecked == true)
            {
                GlobalData.Config.MainwindowCloseMode = UIMin.IsChecked == true ? CloseWindownMode.Min : CloseWindownMode.Exit;
            }
            if (UIMin.IsChecked == true)
            {
                System.Windows.Application.Current.MainWindow.Hide();
                this.Close();
            }
            else if (UIClose.IsChecked == true)
            {
                AppManager.Exit();
            }
        }
    }
}
