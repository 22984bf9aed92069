using System.Windows;
using System.Windows.Controls;
using eVideo.Data;

namespace eVideo.UserControl
{
    /// <summary>
    /// ControlVideoWhereScreenPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ControlVideoWhereScreenPanel : HandyControl.Controls.SimplePanel
    {

        public ControlVideoWhereScreenPanel()
        {
            InitializeComponent();

            // The check runs on every visibility change, so a new private-lock state shows the
            // next time the panel appears.
            IsVisibleChanged+= ControlVideoWhereScreenPanel_IsVisibleChanged;
        }

        private void ControlVideoWhereScreenPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the checkbox's space, so the layout does not
            // shift.
            UIOnlyPrivateChk.Visibility = (GlobalData.IsPrivateLock) ? Visibility.Hidden : Visibility.Visible;
        }



    }
}
