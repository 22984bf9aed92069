// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Controls）的 MessageBox 与 Dialog.Token。
// 消息框交给 System.Windows.MessageBox，以当前活动窗口为所有者，在界面线程上弹出。
using System.Linq;
using System.Windows;
using HandyControl.Properties.Langs;

namespace HandyControl.Controls
{
    /// <summary>
    /// 消息框
    /// </summary>
    public static class MessageBox
    {
        /// <summary>
        /// 显示消息框
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption = null, MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            var application = Application.Current;
            if (application != null && !application.Dispatcher.CheckAccess())
            {
                return application.Dispatcher.Invoke(() => Show(messageBoxText, caption, button, icon, defaultResult));
            }
            var owner = application?.Windows.OfType<System.Windows.Window>().FirstOrDefault(w => w.IsActive);
            string text = messageBoxText ?? string.Empty;
            string title = caption ?? Lang.Tip;
            // The system WPF dialog is shown here, so it has the operating system's look rather
            // than HandyControl's own styled message window.
            return owner != null
                ? System.Windows.MessageBox.Show(owner, text, title, button, icon, defaultResult)
                : System.Windows.MessageBox.Show(text, title, button, icon, defaultResult);
        }

        /// <summary>
        /// 消息
        /// </summary>
        public static MessageBoxResult Info(string messageBoxText, string caption = null) =>
            Show(messageBoxText, caption ?? Lang.Info, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);

        /// <summary>
        /// 成功
        /// </summary>
        public static MessageBoxResult Success(string messageBoxText, string caption = null) =>
            Show(messageBoxText, caption ?? Lang.Success, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);

        /// <summary>
        /// 警告
        /// </summary>
        public static MessageBoxResult Warning(string messageBoxText, string caption = null) =>
            Show(messageBoxText, caption ?? Lang.Warning, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);

        /// <summary>
        /// 错误
        /// </summary>
        public static MessageBoxResult Error(string messageBoxText, string caption = null) =>
            Show(messageBoxText, caption ?? Lang.Error, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);

        /// <summary>
        /// 询问（“确定”“取消”），确定返回 <see cref="MessageBoxResult.OK"/>，否则 <see cref="MessageBoxResult.Cancel"/>
        /// </summary>
        public static MessageBoxResult Ask(string messageBoxText, string caption = null) =>
            Show(messageBoxText, caption ?? Lang.Ask, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
    }

    /// <summary>
    /// 对话框宿主的标记（对话框本身由程序的 EControl/eVideo 代码显示）
    /// </summary>
    public static class Dialog
    {
        public static readonly DependencyProperty TokenProperty = DependencyProperty.RegisterAttached(
            "Token", typeof(string), typeof(Dialog), new PropertyMetadata(null));

        /// <summary>
        /// 给元素（通常是窗口）设置对话框标记
        /// </summary>
        public static void SetToken(DependencyObject element, string value) => element.SetValue(TokenProperty, value);

        /// <summary>
        /// 取得元素的对话框标记
        /// </summary>
        public static string GetToken(DependencyObject element) => (string)element.GetValue(TokenProperty);
    }
}
