using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace eVideo.UserControl.Dialogs.Controls
{
    public partial class InputTextDialog : Border
    {
        public InputTextDialog(InputTextDialogViewModel VM)
        {
            InitializeComponent();
            DataContext = VM;
        }
    }
}
