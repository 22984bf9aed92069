// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Data）的 SkinType 与 SystemVersionInfo。
using System;

namespace HandyControl.Data
{
    /// <summary>
    /// 皮肤类型（对应 Themes/Skin*.xaml）
    /// </summary>
    public enum SkinType
    {
        Default,
        Dark,
        Violet
    }

    /// <summary>
    /// 系统版本（主版本.次版本.内部版本号），可比较大小
    /// </summary>
    public readonly struct SystemVersionInfo : IComparable<SystemVersionInfo>
    {
        /// <summary>Windows 10 首个版本（10.0.10240）</summary>
        public static SystemVersionInfo Windows10 { get; } = new SystemVersionInfo(10, 0, 10240);

        /// <summary>Windows 10 1809（10.0.17763）</summary>
        public static SystemVersionInfo Windows10_1809 { get; } = new SystemVersionInfo(10, 0, 17763);

        /// <summary>Windows 10 1903（10.0.18362）</summary>
        public static SystemVersionInfo Windows10_1903 { get; } = new SystemVersionInfo(10, 0, 18362);

        public SystemVersionInfo(int major, int minor, int build)
        {
            Major = major;
            Minor = minor;
            Build = build;
        }

        public int Major { get; }

        public int Minor { get; }

        public int Build { get; }

        public int CompareTo(SystemVersionInfo other)
        {
            if (Major != other.Major) return Major.CompareTo(other.Major);
            if (Minor != other.Minor) return Minor.CompareTo(other.Minor);
            return Build.CompareTo(other.Build);
        }

        public static bool operator >=(SystemVersionInfo left, SystemVersionInfo right) => left.CompareTo(right) >= 0;

        public static bool operator <=(SystemVersionInfo left, SystemVersionInfo right) => left.CompareTo(right) <= 0;

        public static bool operator >(SystemVersionInfo left, SystemVersionInfo right) => left.CompareTo(right) > 0;

        public static bool operator <(SystemVersionInfo left, SystemVersionInfo right) => left.CompareTo(right) < 0;

        public override string ToString() => $"{Major}.{Minor}.{Build}";
    }
}
