/*
 * A loading dialog with a title and a Cancel button that cancels a CancellationTokenSource
 * supplied by the caller. SetTitle and SetCancellationTokenSource run their updates through the
 * application dispatcher's synchronous Invoke, so background work can call them.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace eVideo.UserControl.Dialogs.Controls
{
    public partial class LoadingCircleWithCancelDialog : Border
    {
        public LoadingCircleWithCancelDialog(CancellationTokenSource cancellationTokenSource, string title = "请稍后！")
        {
            InitializeComponent();
            tokenSource = cancellationTokenSource;
            UITitle.Text = title;
        }

        public void SetTitle(string title)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                UITitle.Text = title;
            });
        }

        public void SetCancellationTokenSource(CancellationTokenSource cancellationTokenSource)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                tokenSource = cancellationTokenSource;
            });
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
        }

        /// <summary>
        /// The title switches to a cancelling message at once, but the work stops only when it
        /// notices the cancellation request. Disabling the button prevents repeated clicks, and
        /// replacing the source afterwards does not re-enable it. A null token source throws here.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.tokenSource.Cancel();
            this.UITitle.Text = "正在取消，请稍后！";
            if (this.tokenSource.IsCancellationRequested)
            {
                this.BtnCancel.IsEnabled = false; ;
            }
        }

        /// <summary>
        /// This field is shared by the constructor, SetCancellationTokenSource and BtnCancel_Click.
        /// A click cancels whichever source was set last.
        /// </summary>
        private CancellationTokenSource tokenSource;
    }
}
