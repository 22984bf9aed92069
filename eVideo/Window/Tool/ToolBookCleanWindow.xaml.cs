/*
 * Book-cleaning window set up by WindowCleanMode: the mode picks the title and the visibility of
 * the duplicate tip. Mode and window go to ToolBookCleanViewModel, which is the DataContext.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Window.ViewModel;
using HandyControl.Controls;
using System.Windows;

namespace eVideo.Window
{
    /// <summary>
    /// ToolBookCleanWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ToolBookCleanWindow : HandyControl.Controls.Window
    {
        ToolBookCleanViewModel VM { get; set; }
        public ToolBookCleanWindow(WindowCleanMode windowType)
        {
            InitializeComponent();
            // Every mode other than Invalid gets the duplicate-cleaning title.
            Title = windowType == WindowCleanMode.Invalid ? "清理失效图书" : "清理重复图书";
            // Dialog token set on the window, so dialogs raised with it appear over this window.
            var token = GlobalConstValue.RandomToken;
            Dialog.SetToken(this, token);
            VM = new(windowType, this);
            DataContext = VM;
            UICleanRepeatTipsLabel.Visibility = windowType == WindowCleanMode.Repeat ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UIDelectSelected_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
