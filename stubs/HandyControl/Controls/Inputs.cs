// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Controls）的
// SearchBar、TextBox、ComboBox、ScrollViewer。后三个只用 WPF 基类的成员，外观沿用 WPF 基类。
using System;
using System.Windows;
using System.Windows.Input;
using HandyControl.Data;

namespace HandyControl.Controls
{
    /// <summary>
    /// 搜索框：按回车时引发 <see cref="SearchStarted"/>（Info 为输入的文字）并执行 <see cref="Command"/>
    /// </summary>
    public class SearchBar : System.Windows.Controls.TextBox
    {
        public static readonly RoutedEvent SearchStartedEvent = EventManager.RegisterRoutedEvent(
            nameof(SearchStarted), RoutingStrategy.Bubble, typeof(EventHandler<FunctionEventArgs<string>>), typeof(SearchBar));

        /// <summary>
        /// 开始搜索
        /// </summary>
        public event EventHandler<FunctionEventArgs<string>> SearchStarted
        {
            add => AddHandler(SearchStartedEvent, value);
            remove => RemoveHandler(SearchStartedEvent, value);
        }

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(SearchBar), new PropertyMetadata(null));

        /// <summary>
        /// 开始搜索时执行的命令
        /// </summary>
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(SearchBar), new PropertyMetadata(null));

        /// <summary>
        /// 命令参数，未设置时传入输入的文字
        /// </summary>
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // This stub starts a search only on Enter, whereas HandyControl's SearchBar can also
            // search on each text change (IsRealTime) and from its search button.
            if (e.Key == Key.Enter)
            {
                OnSearchStarted();
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        private void OnSearchStarted()
        {
            RaiseEvent(new FunctionEventArgs<string>(SearchStartedEvent, this) { Info = Text });
            var parameter = CommandParameter ?? Text;
            var command = Command;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }

    /// <summary>
    /// 文本框（替身：WPF TextBox）
    /// </summary>
    public class TextBox : System.Windows.Controls.TextBox
    {
    }

    /// <summary>
    /// 下拉框（替身：WPF ComboBox）
    /// </summary>
    public class ComboBox : System.Windows.Controls.ComboBox
    {
    }

    /// <summary>
    /// 滚动视图（替身：WPF ScrollViewer）
    /// </summary>
    public class ScrollViewer : System.Windows.Controls.ScrollViewer
    {
    }
}
