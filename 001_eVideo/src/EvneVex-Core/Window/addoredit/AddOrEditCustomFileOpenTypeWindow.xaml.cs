using eVideo.Data.Model;
using HandyControl.Controls;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Window
{
    /// <summary>
    /// AddOrEditCustomFileOpenTypeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddOrEditCustomFileOpenTypeWindow : HandyControl.Controls.Window
    {
        public AddOrEditCustomFileOpenTypeWindowVM VM { get; }

        public AddOrEditCustomFileOpenTypeWindow(CustomFileOpenTypeItem typeItem = null)
        {
            InitializeComponent();
            this.DataContext = VM = new AddOrEditCustomFileOpenTypeWindowVM(typeItem, this);
        }
    }
}
