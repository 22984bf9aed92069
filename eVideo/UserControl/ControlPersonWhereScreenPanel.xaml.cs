/*
 * Code-behind for a panel whose only logic sets the visibility of the UIOnlyPrivateChk element.
 * Each time the panel is shown or hidden, it re-reads GlobalData.IsPrivateLock: the element is
 * hidden while the lock is set and visible otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using eVideo.Data;

namespace eVideo.UserControl
{
    /// <summary>
    /// ControlPersonWhereScreenPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ControlPersonWhereScreenPanel : HandyControl.Controls.SimplePanel
    {

        public ControlPersonWhereScreenPanel()
        {
            InitializeComponent();

            IsVisibleChanged += ControlVideoWhereScreenPanel_IsVisibleChanged;
        }

        private void ControlVideoWhereScreenPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hidden, unlike Collapsed, keeps the element's layout slot, so the panel does not
            // reflow when the lock changes.
            UIOnlyPrivateChk.Visibility = (GlobalData.IsPrivateLock) ? Visibility.Hidden : Visibility.Visible;
        }



    }
}
