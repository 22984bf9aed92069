/*
 * Finds performer portraits by keyword in a file-tree index from a repository, downloading the
 * index once and caching it as Filetree.json under .\Data\GFriends\. GetJson compares the first
 * tag_name match in the saved Config.json with the one in a freshly fetched release list, and
 * DownData refreshes both files when they differ. The parsed tree and the IsNewVersion flag live
 * on the instance, so after one successful check, later searches skip all network and disk work.
 * GetPerson does no lookup and returns its argument.
 */
using Newtonsoft.Json.Linq;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using System.Text.RegularExpressions;

namespace ScraperLib.Scrapers.GFriends
{
    public class GFriendsScraper : ScraperAbstract
    {
        /// <summary>
        /// Set only when the tag check finds no change or after a download; until then, every
        /// GetJson call repeats the check.
        /// </summary>
        private bool IsNewVersion = false;
        private JObject? Filetree = null;

        public override Model.Enums.ScraperServerProvider ScraperServerProvider => Model.Enums.ScraperServerProvider.GFriends;

        public GFriendsScraper(MyHttpClient httpClient) : base(httpClient)
        {
        }

        private const string CDN = "https://ghproxy.com/";
        private const string REPOSITORY_URL = CDN + "https://raw.githubusercontent.com/sample-owner/gfriends/master/";
        /// <summary>
        /// Filetree.json下载地址
        /// </summary>
        private const string GETJSON = CDN + "https://raw.githubusercontent.com/sample-owner/gfriends/master/Filetree.json";
        private const string GETSETTING = CDN + "https://api.github.com/repos/sample-owner/gfriends/releases";

        public override List<Person> SearchPerson(string keyt)
        {
            List<Person> persons = new List<Person>();

            // Each property under Content is a top-level folder whose value object maps image file
            // names to stored paths. The folder name becomes Country and part of the image URL.
            foreach (JProperty child1 in GetJson().GetValue("Content")!.Children())
            {
                foreach (JProperty child in child1.Children().FirstOrDefault()!)
                {
                    // child.ToString() renders the whole property, name and value, so the keyword
                    // can match either the file name or the stored path, as a case-sensitive
                    // substring.
                    if (child!.ToString().Contains(keyt))
                    {
                        string posterUrl = REPOSITORY_URL + "Content/" + child1.Name + "/" + child.Value.Value<string>();
                        // Entries that point to the same image are merged; for example, keys
                        // "A.jpg" and "B.jpg" with one path give Name "A" and OhterName "A/B".
                        var p = persons.FirstOrDefault(i => i.PosterUrl == posterUrl);
                        var Ohter = child.Name.Replace(".jpg", "");
                        if (p == null)
                        {
                            persons.Add(new Person() { Name = Ohter, OhterName = Ohter, Country = child1.Name, Profession = "演员", PosterUrl = posterUrl });
                        }
                        else
                        {
                            p.OhterName = p.OhterName + "/" + Ohter;
                        }
                    }
                }
            }

            return persons;
        }

        public override Person GetPerson(Person searchObject)
        {
            return searchObject;
        }

        private JObject GetJson()
        {
            // Fast path, taken only after an earlier call on this instance confirmed or refreshed
            // the cache.
            if (Filetree != null && IsNewVersion)
            {
                return Filetree;
            }

            string cachePath = GetFolder() + "Filetree.json";
            if (File.Exists(cachePath))
            {
                string oldtag = "";
                string oldsetting = GetFolder() + "Config.json";
                if (File.Exists(oldsetting))
                {
                    try
                    {
                        // The greedy .+ runs to the last comma on the same line, so the raw
                        // matched text is compared, not a parsed tag value, and only the first
                        // match counts.
                        var mhc = Regex.Match(File.ReadAllText(oldsetting), @"""tag_name.+,");
                        if (mhc.Success)
                        {
                            oldtag = mhc.Value;
                        }
                    }
                    catch
                    {
                        // An unreadable settings file is deleted and oldtag stays empty, so any
                        // remote tag then triggers a download.
                        File.Delete(oldsetting);
                    }
                }

                try
                {
                    var newc = GetHttpClient(true).GetString(GETSETTING);
                    var newmhc = Regex.Match(newc, @"""tag_name.+,");
                    // A download happens when the tags differ, which includes an empty old tag. If
                    // no tag is found remotely, the cache is treated as current.
                    if (newmhc.Success && newmhc.Value != oldtag)
                    {
                        DownData();
                    }
                    else
                    {
                        IsNewVersion = true;
                    }
                }
                catch
                {
                }
                finally
                {
                    // Runs whether the check succeeded, failed or downloaded. After a download
                    // Filetree is already set, so the cache file is read only otherwise, and a
                    // cache that fails to parse is replaced by a fresh download.
                    if (Filetree == null)
                    {
                        try
                        {
                            Filetree = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(File.ReadAllText(cachePath))!;
                        }
                        catch (Exception)
                        {
                            DownData();
                        }
                    }
                }
            }
            else
            {
                DownData();
            }
            return Filetree ?? throw new Exception("获取配置失败！");
        }

        private void DownData()
        {
            string cachePath = GetFolder() + "Filetree.json";
            string settingPath = GetFolder() + "Config.json";

            // The release list is fetched again here and saved as the Config.json whose tag the
            // next check in GetJson compares against.
            Filetree = GetHttpClient(true).GetJson(GETJSON) ?? throw new Exception("获取配置失败！");
            File.WriteAllText(cachePath, Newtonsoft.Json.JsonConvert.SerializeObject(Filetree));

            File.WriteAllText(settingPath, GetHttpClient(true).GetString(GETSETTING));

            IsNewVersion = true;
        }

        private string GetFolder()
        {
            string folder = ".\\Data\\GFriends\\";
            // The relative folder resolves against the current working directory; CreateDirectory
            // also returns an existing directory.
            DirectoryInfo directoryInfo = Directory.CreateDirectory(Path.GetFullPath(folder));
            if (!directoryInfo.Exists)
            {
                throw new Exception("目录创建失败！");
            }

            return directoryInfo.FullName;
        }


    }
}
