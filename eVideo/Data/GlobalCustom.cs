using System.Windows;

namespace eVideo.Data
{
    /// <summary>
    /// 全局自定义数据（屏幕尺寸等）
    /// </summary>
    public class GlobalCustom
    {
        /// <summary>
        /// 全局实例
        /// </summary>
        public static GlobalCustom Instance { get; } = new GlobalCustom();

        /// <summary>
        /// 系统屏幕尺寸
        /// </summary>
        public SystemSizeInfo SystemSize { get; } = new SystemSizeInfo();

        /// <summary>
        /// 系统屏幕尺寸（工作区，不含任务栏）
        /// </summary>
        public class SystemSizeInfo
        {
            /// <summary>
            /// 屏幕工作区高度
            /// </summary>
            public double SysHeight => SystemParameters.WorkArea.Height;
        }
    }
}
