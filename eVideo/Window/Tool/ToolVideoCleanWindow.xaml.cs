/*
 * Window for cleaning invalid or duplicate videos. The mode sets the title and whether the
 * duplicate tip shows, and is passed to the view model, which does the work.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Window.ViewModel;
using System.Windows;

namespace eVideo.Window
{
    /// <summary>
    /// 清理失效或重复的影视
    /// </summary>
    public partial class ToolVideoCleanWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// 视图模型（调用方可直接填入要清理的影视）
        /// </summary>
        public ToolVideoCleanViewModel VM { get; set; }

        public ToolVideoCleanWindow(WindowCleanMode windowType)
        {
            InitializeComponent();
            Title = windowType == WindowCleanMode.Invalid ? "清理失效影视" : "清理重复影视";
            // A random token makes this window the host for HandyControl dialogs shown with that
            // token.
            HandyControl.Controls.Dialog.SetToken(this, GlobalConstValue.RandomToken);
            VM = new(windowType, this);
            DataContext = VM;
            UICleanRepeatTipsLabel.Visibility = windowType == WindowCleanMode.Repeat ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
