// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Themes）的 SharedResourceDictionary。
using System;
using System.Collections.Generic;
using System.Windows;

namespace HandyControl.Themes
{
    /// <summary>
    /// 按 Source 共享的资源字典：同一地址只加载一次，之后合并已加载的实例
    /// </summary>
    public class SharedResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// 已加载的字典（切换皮肤前清空）
        /// </summary>
        public static Dictionary<Uri, ResourceDictionary> SharedDictionaries { get; } = new Dictionary<Uri, ResourceDictionary>();

        private Uri _sourceUri;

        public new Uri Source
        {
            get => _sourceUri;
            set
            {
                _sourceUri = value;
                if (value == null) return;
                if (SharedDictionaries.TryGetValue(value, out var shared))
                {
                    MergedDictionaries.Add(shared);
                }
                else
                {
                    base.Source = value;
                    SharedDictionaries[value] = this;
                }
            }
        }
    }
}
