/*
 * A loading spinner dialog with a line of text that is set at construction and can be changed
 * later.
 */
using System.Windows;
using System.Windows.Controls;

namespace eVideo.UserControl.Dialogs.Controls
{
    public partial class LoadingCircleWithTitleDialog : Border
    {
        public LoadingCircleWithTitleDialog(string title = "请稍后！")
        {
            InitializeComponent();
            UITitle.Text = title;
        }

        /// <summary>
        /// Dispatcher.Invoke lets background work update the title, and it blocks until the UI
        /// thread has applied the change.
        /// </summary>
        public void SetTitle(string title)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                UITitle.Text = title;
            });
        }
    }
}
