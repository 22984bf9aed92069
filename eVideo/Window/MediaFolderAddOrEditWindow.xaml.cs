/*
 * Code-behind for a window whose constructor only loads its XAML layout. It takes no arguments and
 * sets no data context.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Server.Models;
using eVideo.Window.ViewModel;
using HandyControl.Controls;
using HandyControl.Data;
using System.Windows;

namespace eVideo.Window
{
    /// <summary>
    /// MediaFolderAddOrEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MediaFolderAddOrEditWindow : HandyControl.Controls.Window
    {
        public MediaFolderAddOrEditWindow()
        {
            InitializeComponent();
        }

    }
}
