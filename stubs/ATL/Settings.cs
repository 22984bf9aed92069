// 替身（stand-in）：z440.atl.core 包（程序集 ATL，命名空间 ATL）的 Settings。
using System.Text;

namespace ATL
{
    /// <summary>
    /// 全局设置
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// 未声明编码的文本所用的编码：ID3 标签中按单字节（ISO-8859-1）存放的文本、没有 BOM 且不是 UTF-8 的 CUE 文件
        /// </summary>
        public static Encoding DefaultTextEncoding { get; set; } = Encoding.UTF8;
    }
}
