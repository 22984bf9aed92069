// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Properties.Langs）的 Lang（界面文字）。
namespace HandyControl.Properties.Langs
{
    /// <summary>
    /// 控件用到的界面文字（中文）
    /// </summary>
    public static class Lang
    {
        /// <summary>
        /// This text is fixed Chinese for every UI culture, unlike HandyControl's resource-backed
        /// Lang, which follows its Culture.
        /// </summary>
        public static string Tip => "提示";
        public static string Info => "消息";
        public static string Success => "成功";
        public static string Warning => "警告";
        public static string Error => "错误";
        public static string Fatal => "严重错误";
        public static string Ask => "询问";
        public static string Confirm => "确定";
        public static string Cancel => "取消";
        public static string Close => "关闭";
        public static string PreviousPage => "上一页";
        public static string NextPage => "下一页";
    }
}
