namespace eVideo.Data.Enum
{
    /// <summary>
    /// 程序皮肤（主窗口标题栏皮肤按钮的 Tag）
    /// </summary>
    public enum eSkinType
    {
        /// <summary>暗黑（默认）</summary>
        Dark = 0,
        /// <summary>白色</summary>
        White = 1,
        /// <summary>银色</summary>
        Silver = 2,
        /// <summary>黑色</summary>
        Black = 3,
        /// <summary>深蓝</summary>
        DarkBlue = 4,
        /// <summary>绿色</summary>
        Green = 5,
        /// <summary>红色</summary>
        Red = 6,
    }
}
