// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Data）的 FunctionEventArgs<T>。
using System.Windows;

namespace HandyControl.Data
{
    /// <summary>
    /// 带一个值的路由事件参数（如页码、评分、搜索关键词）
    /// </summary>
    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        public FunctionEventArgs(T info)
        {
            Info = info;
        }

        public FunctionEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        /// <summary>
        /// 事件携带的值
        /// </summary>
        public T Info { get; set; }
    }
}
