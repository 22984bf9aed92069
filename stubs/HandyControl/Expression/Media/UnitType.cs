// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Expression.Media）。
// 程序只 using 这个命名空间而不用其中的类型，这里只放一个类型让 using 能编译。
namespace HandyControl.Expression.Media
{
    /// <summary>
    /// 长度单位：像素或百分比
    /// </summary>
    public enum UnitType
    {
        Pixel,
        Percent
    }
}
