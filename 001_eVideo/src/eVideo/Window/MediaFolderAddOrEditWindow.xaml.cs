using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Server.Base;
using eVideo.Server.Models;
using eVideo.Server.SqliteDbContext.Base;
using eVideo.Utils.Base;
using eVideo.Utils.Help;
using eVideo.Utils.Request;
using eVideo.Utils.Web.Windows;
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
