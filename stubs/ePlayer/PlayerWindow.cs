// 替身（stand-in）：ePlayer（程序集 ePlayer，命名空间 ePlayer）的 PlayerWindow。
// 内置播放器属于渲染器，这里是朴素的替身：一个用 WPF MediaElement 播放文件的窗口（单击或空格暂停/继续，Esc 关闭）。
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ePlayer
{
    /// <summary>
    /// 内置视频播放窗口
    /// </summary>
    public class PlayerWindow : Window
    {
        private readonly MediaElement media;
        private bool paused;

        /// <param name="filePath">要播放的文件</param>
        public PlayerWindow(string filePath)
        {
            Title = Path.GetFileName(filePath);
            Width = 960;
            Height = 540;
            Background = Brushes.Black;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            media = new MediaElement
            {
                LoadedBehavior = MediaState.Manual,
                UnloadedBehavior = MediaState.Close,
                Stretch = Stretch.Uniform,
                Source = new Uri(Path.GetFullPath(filePath)),
            };
            media.MediaFailed += (s, e) => Title = Path.GetFileName(filePath) + " - " + e.ErrorException?.Message;
            media.MouseLeftButtonUp += (s, e) => TogglePause();
            Content = media;

            Loaded += (s, e) => media.Play();
            Closed += (s, e) => media.Close();
            KeyDown += (s, e) =>
            {
                if (e.Key == Key.Space) TogglePause();
                else if (e.Key == Key.Escape) Close();
            };
        }

        private void TogglePause()
        {
            if (paused) media.Play(); else media.Pause();
            paused = !paused;
        }
    }
}
