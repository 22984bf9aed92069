/*
 * Looks up display text for a key in a fixed in-memory table; a null key or a key not in the table
 * comes back unchanged.
 */
using System.Collections.Generic;

namespace eVideo.Tools.Language
{
    /// <summary>
    /// 界面文字（简体中文）：按键取出显示的文字
    /// </summary>
    public class AppLanguage
    {
        private static readonly Dictionary<string, string> Translations = new()
        {
            ["ProgressDialog.Waiting.Search"] = "正在搜索，请稍后！",
        };

        /// <summary>
        /// 取键对应的文字，没有该键时返回键本身
        /// </summary>
        /// <param name="key">文字键</param>
        public string GetTranslation(string key)
        {
            // Returning the key itself still gives the caller some text to show when an entry is
            // missing.
            return key != null && Translations.TryGetValue(key, out var value) ? value : key;
        }
    }
}
