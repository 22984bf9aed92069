// 替身（stand-in）：MvvmLightLibs 包（程序集 GalaSoft.MvvmLight，命名空间 GalaSoft.MvvmLight）的 ViewModelBase，
// 只含 eVideo 调用的成员（PageInfo 继承它并调用 RaisePropertyChanged）。
using System.ComponentModel;

namespace GalaSoft.MvvmLight
{
    /// <summary>
    /// 视图模型基类：属性变更通知
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性值已变更
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知绑定方属性 <paramref name="propertyName"/> 已变更
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
