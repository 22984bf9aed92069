/*
 * Reads an NFO file with HtmlAgilityPack and copies the tags it recognises onto a BaseNfoItem.
 * LoadXml must run first, since it fills the shared HtmlDocument that GetVideoBaseInfo reads.
 * GetVideoBaseInfo walks the direct children of the root element once, in document order, so a
 * repeated scalar tag overwrites the earlier value while list tags keep appending. Unknown tags
 * are skipped, and the name of the root itself is never checked, so movie and tvshow roots are
 * read alike.
 */
using System.Globalization;
using eVideo.NfoLib.Models.Abstract;
using HtmlAgilityPack;

namespace eVideo.NfoLib.Tools;

public class NfoParse
{
    readonly HtmlDocument xml = new();


    public bool LoadXml(string filename)
    {
        try
        {
            xml.OptionOutputAsXml = true;
            //不要忽略原始注释，配合原始信息使用
            xml.OptionXmlForceOriginalComment = true;
            xml.Load(filename);
        }
        catch (Exception)
        {
            // A load error is reported only as false; the exception is not rethrown.
            return false;
        }

        return true;
    }
    public void GetVideoBaseInfo(BaseNfoItem item)
    {
        // Elements() on the top-level nodes yields their child elements, which are the tags
        // directly under the root; nested tags are reached only through the XPath lookups below.
        var length = xml.DocumentNode.ChildNodes.Elements().ToArray();
        foreach (var node in length)
        {
            switch (node.Name)
            {
                case "title":
                    // InnerHtml returns the raw inner markup, so entities and any child tags are
                    // kept as written.
                    item.Title = node.InnerHtml;
                    break;
                case "id":
                    item.ImdbId = node.InnerHtml;
                    break;
                case "tmdbid":
                    item.TmdbId = node.InnerHtml;
                    break;
                case "tvdbid":
                    item.TvdbId = node.InnerHtml;
                    break;
                case "doubanid":
                    item.DouBanId = node.InnerHtml;
                    break;
                case "originaltitle":
                    item.OriginalTitle = node.InnerHtml;
                    break;
                case "sorttitle":
                    item.SortTitle = node.InnerHtml;
                    break;
                case "outline":
                    // CDATA wrappers come through InnerHtml literally and are stripped here; for
                    // example, <![CDATA[A heist]]> becomes A heist.
                    item.OutLine = node.InnerHtml.Replace("<![CDATA[", "").Replace("]]>", "");
                    break;
                case "tagline":
                    item.TagLine = node.InnerHtml.Replace("<![CDATA[", "").Replace("]]>", "");
                    break;
                case "plot":
                    item.Plot = node.InnerHtml.Replace("<![CDATA[", "").Replace("]]>", "");
                    break;
                case "mpaa":
                    item.Mpaa = node.InnerHtml;
                    break;
                case "certification":
                    item.Certification = node.InnerHtml;
                    break;
                case "premiered":
                    item.Premiered = node.InnerHtml;
                    break;
                case "ratings":
                    // Takes the first value found anywhere under ratings; a missing, unparsable or
                    // non-positive value keeps the current Rating. Parsing uses the invariant
                    // culture, so 7.5 reads the same on any machine and 7,5 fails.
                    item.Rating = double.TryParse(node.SelectSingleNode(".//value")?.InnerHtml, NumberStyles.Float, CultureInfo.InvariantCulture, out var rv) && rv > 0
                    ? rv
                    : item.Rating;
                    break;
                case "rating":
                    // Same rule as for ratings, so when both tags are positive the later one wins,
                    // and a 0 leaves the earlier value in place.
                    item.Rating = double.TryParse(node.InnerHtml, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) && r > 0
                    ? r
                    : item.Rating;
                    break;
                case "runtime":
                    // Unlike rating, text that is not an integer resets RunTime to 0 instead of
                    // keeping the old value; year follows the same rule.
                    item.RunTime = int.TryParse(node.InnerHtml, out var rt) ? rt : 0;
                    break;
                case "year":
                    item.Year = int.TryParse(node.InnerHtml, out var y) ? y : 0;
                    break;
                case "set":
                    // Both fields take the first matching descendant and fall back to an empty
                    // string, overwriting any earlier set.
                    item.SeriesName = node.SelectSingleNode(".//name")?.InnerHtml ?? "";
                    item.SeriesOverview = node.SelectSingleNode(".//overview")?.InnerHtml ?? "";
                    break;
                case "genre":
                    // List tags append without deduplication, so parsing twice into the same item
                    // doubles the entries.
                    item.Genres.Add(node.InnerHtml);
                    break;
                case "tag":
                    item.Tags.Add(node.InnerHtml);
                    break;
                case "country":
                    item.Countrys.Add(node.InnerHtml);
                    break;
                case "languages":
                    item.Languages.Add(node.InnerHtml);
                    break;
                case "director":
                    item.Directors.Add(node.InnerHtml);
                    break;
                case "studio":
                    item.Studios.Add(node.InnerHtml);
                    break;
                case "actor":
                    // An actor with a name child contributes that name; otherwise the whole inner
                    // markup is stored.
                    item.Actors.Add(node.SelectSingleNode(".//name")?.InnerHtml ?? node.InnerHtml);
                    break;
                case "fileinfo":


                    // Stream details are read only into a MovieNfo; for other items the tag is
                    // skipped. Each missing path yields an empty string or 0.
                    if (item is MovieNfo movie)
                    {
                        movie.FileInfo.VideoCodec = node.SelectSingleNode(".//streamdetails/video/codec")?.InnerHtml ?? "";
                        movie.FileInfo.VideoAspect = node.SelectSingleNode(".//streamdetails/video/aspect")?.InnerHtml ?? "";
                        movie.FileInfo.VideoHeight = node.SelectSingleNode(".//streamdetails/video/height")?.InnerHtml.ConvertToInt32() ?? 0;
                        movie.FileInfo.VideoWidth = node.SelectSingleNode(".//streamdetails/video/width")?.InnerHtml.ConvertToInt32() ?? 0;
                        movie.FileInfo.VideoFrameRate = double.TryParse(node.SelectSingleNode(".//streamdetails/video/framerate")?.InnerHtml, NumberStyles.Float, CultureInfo.InvariantCulture, out var fr) ? fr : 0;


                        movie.FileInfo.AudioCodec = node.SelectSingleNode(".//streamdetails/audio/codec")?.InnerHtml ?? "";
                        movie.FileInfo.AudioLanguage = node.SelectSingleNode(".//streamdetails/audio/language")?.InnerHtml ?? "";
                        // AudioBitRate is a long but goes through ConvertToInt32, so values above
                        // int.MaxValue become 0.
                        movie.FileInfo.AudioBitRate = node.SelectSingleNode(".//streamdetails/audio/bitrate")?.InnerHtml.ConvertToInt32() ?? 0;
                        movie.FileInfo.AudioChannels = node.SelectSingleNode(".//streamdetails/audio/channels")?.InnerHtml.ConvertToInt32() ?? 0;
                        movie.FileInfo.AudioSampleRateHz = node.SelectSingleNode(".//streamdetails/audio/sampleratehz")?.InnerHtml.ConvertToInt32() ?? 0;


                        movie.FileInfo.SubtitleLanguage = node.SelectSingleNode(".//streamdetails/subtitle/language")?.InnerHtml ?? "";
                    }


                    break;
                default:
                    break;
            }
        }
    }

}
