/*
 * Looks up a person by name on a chosen scraper provider and turns the hit into an unsaved Person.
 * It searches with a short-lived client and prefers an entry whose name or alternate name equals
 * the query. If asked, it replaces that entry with the provider's details. The fields are then
 * copied through ScraperWindow.ConvertPerson, and Image is set to the poster URL. Any failure
 * other than the detail lookup gives null.
 */
using eVideo.Server.Models;
using eVideo.Window;
using ScraperLib.Model.Enums;
using System;
using System.Linq;
using ScraperPerson = ScraperLib.Model.General.Object.Person;

namespace eVideo.Tools.Helper
{
    /// <summary>
    /// 人物刮削帮助类：按名字在刮削服务上查找人物，转换为明星库的人物
    /// </summary>
    public static class ScraperPersonHelper
    {
        /// <summary>
        /// 按名字刮削人物：先搜索，取名字（或别名）相同的条目，没有则取第一个，再按需取详情
        /// </summary>
        /// <param name="name">人物名字</param>
        /// <param name="mode">刮削服务提供者</param>
        /// <param name="isGetDetails">是否再取人物详情（否则只用搜索结果中的信息）</param>
        /// <returns>未保存的人物（ID 为 0，Image 为头像的下载地址），找不到或出错时为 null</returns>
        public static Person ScraperPerson(string name, ScraperServerProvider mode, bool isGetDetails)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            // Trimmed once, so the search and IsSameName use the same text.
            name = name.Trim();

            try
            {
                // A new client for each call, disposed at the end, so the provider set here only
                // affects this lookup.
                using var client = new ScraperLib.ScraperClient(ScraperMediaType.Person);
                client.ScraperServerProvider = mode;

                var result = client.SearchPerson(name);
                if (result is not { Count: > 0 })
                {
                    return null;
                }

                ScraperPerson item = result.FirstOrDefault(i => IsSameName(i, name)) ?? result.First();

                if (isGetDetails)
                {
                    try
                    {
                        // A failed or null detail lookup keeps the search entry instead of failing
                        // the whole call.
                        item = client.GetPerson(item) ?? item;
                    }
                    catch
                    {
                        //取详情失败时仍用搜索结果
                    }
                }

                // An entry without a name is rejected, even after its details were fetched.
                if (string.IsNullOrWhiteSpace(item.Name))
                {
                    return null;
                }

                var person = new Person();
                ScraperWindow.ConvertPerson(person, item);
                // Image holds a download URL, not a local file. It is empty when the provider gave
                // no poster.
                person.Image = item.PosterUrl ?? "";
                return person;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 名字或别名是否与要找的名字相同
        /// </summary>
        private static bool IsSameName(ScraperPerson person, string name)
        {
            if (string.Equals(person.Name?.Trim(), name, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // OhterName is split into separate names, and any exact case-insensitive match counts
            // as the same person.
            return ConvertHelper.StringSplitMultiCollection(person.OhterName)
                .Any(i => string.Equals(i, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
