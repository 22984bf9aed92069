/*
 * Handles the music player panel's popups for volume, playback speed and cue track. Mouse wheel
 * input over the popups changes the MediaElement held by the PageMusicPlayer view model.
 */
using eVideo.Data;
using eVideo.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace eVideo.UserControl.MusicPlayer
{
    /// <summary>
    /// ControlMusicPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class ControlMusicPlayer : HandyControl.Controls.SimplePanel
    {
        public ControlMusicPlayer()
        {
            InitializeComponent();
        }
        private void UIMuteControler_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moving the mouse over the mute control opens the volume popup; the popup's
            // MouseLeave handler closes it.
            UIMuteControlerPop.IsOpen = true;
        }

        private void UIMuteControlerPop_MouseLeave(object sender, MouseEventArgs e)
        {
            // The popup closes only when the pointer is over neither the popup nor the mute
            // control, so moving between the two keeps it open.
            if (!UIMuteControlerPop.IsMouseOver && !UIMuteControler.IsMouseOver)
                UIMuteControlerPop.IsOpen = false;
        }

        private void UIPopMuteControlerBorder_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive wheel delta (scrolling up) adds 0.05 to the volume; zero or a negative
            // delta takes 0.05 away.
            if (e.Delta > 0.1)
            {
                ViewModelLocator.Instance.PageMusicPlayer.MediaElement.Volume += 0.05;
                return;
            }
            ViewModelLocator.Instance.PageMusicPlayer.MediaElement.Volume += -0.05;
        }

        private void UISpeedRatioBtn_Click(object sender, RoutedEventArgs e)
        {
            UISpeedRatioControlerPop.IsOpen = true;
        }

        private void UIPopSpeedRatioControlerBorder_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The limit is checked against the speed before the step. Scrolling up from 1.0 goes
            // 1.1, 1.2 and so on, and stops adding once the speed is 1.5 or more; scrolling down
            // stops at 0.5 or less.
            double SpeedRatio = ViewModelLocator.Instance.PageMusicPlayer.MediaElement.SpeedRatio; //保存当前的媒体速率
            if (e.Delta > 0.1)
            {
                if (SpeedRatio >= 1.5) return;
                ViewModelLocator.Instance.PageMusicPlayer.MediaElement.SpeedRatio += 0.1;
            }
            else
            {
                if (SpeedRatio <= 0.5) return;
                ViewModelLocator.Instance.PageMusicPlayer.MediaElement.SpeedRatio -= 0.1;
            }
        }

        private void UICueTrackBtn_Click(object sender, RoutedEventArgs e)
        {
            UICueTrackPopup.IsOpen = true;
        }
    }
}
