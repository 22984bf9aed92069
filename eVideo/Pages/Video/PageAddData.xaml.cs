/*
 * Code-behind for a Border-based page whose constructor only loads the markup-defined layout
 * through InitializeComponent.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Image = System.Windows.Controls.Image;
using Path = System.IO.Path;

namespace eVideo.Pages
{
    /// <summary>
    /// PageAddData.xaml 的交互逻辑
    /// </summary>
    public partial class PageAddData : Border
    {
        public PageAddData()
        {
            InitializeComponent();
        }
    }
}
