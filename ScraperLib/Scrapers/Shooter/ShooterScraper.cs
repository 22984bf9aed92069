/*
 * Looks up subtitles for a path or keyword through a subtitle web API and turns each JSON result
 * into a Subtitle, using only the result's first file entry. The internal SearchObj mirrors one
 * item of the returned array, and GetSubtitle performs no lookup and returns its argument.
 */
using ScraperLib.Tools.Extension;
using ScraperLib.Model.Interface;
using ScraperLib.Model.General.Object;
using ScraperLib.RestHttpClient;

namespace ScraperLib.Scrapers.Shooter
{
    internal class SearchObj
    {
        public class File
        {
            public string? Ext { get; set; }

            public string? Link { get; set; }
        }

        public string? Desc { get; set; }

        public int Delay { get; set; }

        public File[]? Files { get; set; }
    }

    public class ShooterScraper : ScraperAbstract
    {
        public ShooterScraper(MyHttpClient httpClient) : base(httpClient)
        {
        }

        public override Model.Enums.ScraperServerProvider ScraperServerProvider => Model.Enums.ScraperServerProvider.Shooter;

        public override List<Subtitle> SearchSubtitle(string keyt)
        {
            // Keywords that IsNothing rejects raise ArgumentException before any request is made.
            if (keyt.IsNothing())
            {
                throw new ArgumentException("关键词不能为空。");
            }

            string url = "https://www.shooter.cn/api/subapi.php?pathinfo=" + Uri.EscapeDataString(keyt) + "&format=json&lang=Chn";

            try
            {
                // A failed request, a parse error or a null array in the foreach is caught and
                // reported as the single not-found exception below; an empty array returns an
                // empty list instead.
                var json = GetHttpClient(true).GetJson<SearchObj[]>(url);

                List<Subtitle> subtitles = new List<Subtitle>();

                foreach (var findObj in json)
                {
                    // Extension and Language both take the first file's Ext, entries without files
                    // get empty strings, and a result without a description is titled with the
                    // keyword.
                    subtitles.Add(new Subtitle
                    {
                        Title = findObj.Desc.IsNothing() ? keyt : findObj.Desc!,
                        Extension = findObj.Files?.FirstOrDefault()?.Ext ?? "",
                        Language = findObj.Files?.FirstOrDefault()?.Ext ?? "",
                        DownloadUrl = findObj.Files?.FirstOrDefault()?.Link ?? ""
                    });
                }

                return subtitles;
            }
            catch
            {
            }

            throw new Exception("未找到相关内容！");
        }

        public override Subtitle GetSubtitle(Subtitle searchObject)
        {
            return searchObject;
        }
    }
}
