/*
 * Code-behind for a loading spinner panel whose content comes entirely from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace eVideo.UserControl.Dialogs.Controls
{
    public partial class LoadingCircleDialog : HandyControl.Controls.SimplePanel
    {
        public LoadingCircleDialog()
        {
            InitializeComponent();
        }
    }
}
