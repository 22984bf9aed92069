using System.ComponentModel;
using System.Reflection;

namespace ScraperLib.Model.Helper
{
    /// <summary>
    /// 读取枚举值的 <see cref="DescriptionAttribute"/>
    /// </summary>
    public static class EnumDescriptionHelper
    {
        /// <summary>
        /// 返回枚举值的描述，没有描述时返回其名称
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var name = value.ToString();
            return value.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
        }
    }
}
