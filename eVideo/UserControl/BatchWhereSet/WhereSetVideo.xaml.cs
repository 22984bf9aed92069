/*
 * WPF user control that gives itself a fresh view model and fills a letter list and an age list
 * with fixed options.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.UserControl
{
    /// <summary>
    /// WhereSetVideo.xaml 的交互逻辑
    /// </summary>
    public partial class WhereSetVideo : System.Windows.Controls.UserControl
    { 
        public WhereSetVideo()
        {
            InitializeComponent();
            this.DataContext = new WhereSetVideoViewModel();
            UIAbcde.ItemsSource = new List<string> { "N", "A", "B", "C", "D", "E" };
            // The first two entries mean "not set" and "all"; the age ranges follow them.
            UIAge.ItemsSource = new List<string> { "不设置", "全部", "0-3岁", "4-6岁", "7-9岁", "10-15岁", "16-18岁", "18岁以上" };
        }
    }
}
