/*
 * A tab page whose navigation callback hides the main window's library home view and calls
 * SetMainWindowBackgroud with an empty string.
 */
using EControl.Controls.TabFrame.Interface;
using eVideo.Data;

namespace eVideo.Pages
{
    /// <summary>
    /// HomePage.xaml 的交互逻辑
    /// </summary>
    public partial class HomePage : ITabPage
    {
        public HomePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is an explicit interface implementation, so the name is visible only through an
        /// ITabPage reference.
        /// </summary>
        string ITabPage.Name => "HomePage";

        public Action<object> NavigateContinueWithInvoke
        {
            get
            {
                // Each get returns a new delegate, and the delegate ignores its argument.
                return (p) =>
                {
                    GlobalData.GetMianWindow().UILibarayHome.Visibility = System.Windows.Visibility.Collapsed;
                    GlobalData.SetMainWindowBackgroud("");
                };
            }
        }
    }
}
