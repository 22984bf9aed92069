using System.Windows;
using System.Windows.Controls;

namespace eVideo.UserControl.Dialogs.Controls
{
    public partial class TranslateDialog : Border
    {
        public TranslateDialog(string originalStrValue)
        {
            DataContext = new TranslateDialogViewModel(originalStrValue);
            InitializeComponent();
        }
    }
}
