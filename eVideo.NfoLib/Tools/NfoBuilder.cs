/*
 * Builds NFO XML in memory for saving. The constructor creates a UTF-8 document with the given
 * root and an empty uniqueid of type home. The AddNode helpers append to that root, and
 * AddVideoBaseInfo maps the fields of a BaseNfoItem onto the tag names that NfoParse reads back.
 * Callers take the finished document from Xml and save it themselves.
 */
using System.Xml.Linq;
using eVideo.NfoLib.Models.Abstract;

namespace eVideo.NfoLib.Tools;

public class NfoBuilder
{


    public XDocument Xml { get; }

    public NfoBuilder(string rootName)
    {
        Xml = new XDocument(
         new XDeclaration("1.0", "UTF-8", "yes"),
         new XElement(rootName));

        // The uniqueid is always the first child of the root and is written with no value.
        var element = new XElement("uniqueid", "");
        element.SetAttributeValue("type", "home");

        Xml.Root!.Add(element);


    }

    public void AddNode(params XElement[] elements)
    {
        Xml.Root!.Add(elements);
    }

    public void AddNode(string tagName, object? value)
    {
        // Values whose text is null or whitespace are skipped; numbers always pass, so a Year of 0
        // is still written as <year>0</year>.
        if (!string.IsNullOrWhiteSpace(value?.ToString()))
        {
            var element = new XElement(tagName, value);
            Xml.Root!.Add(element);
        }
    }

    public void AddNodeWith1Child(string parentName, string childName, object? childValue)
    {
        if (!string.IsNullOrWhiteSpace(childValue?.ToString()))
        {
            var parent = new XElement(parentName, new XElement(childName, childValue));
            Xml.Root!.Add(parent);
        }
    }

    /// <summary>
    /// Nests the value two levels deep; for example, ratings, rating, value with 7.5 gives
    /// &lt;ratings&gt;&lt;rating&gt;&lt;value&gt;7.5&lt;/value&gt;&lt;/rating&gt;&lt;/ratings&gt;.
    /// </summary>
    public void AddNodeWith2Child(string parentName, string childName, string childName2, object? childValue)
    {
        if (!string.IsNullOrWhiteSpace(childValue?.ToString()))
        {
            var parent = new XElement(parentName, new XElement(childName, new XElement(childName2, childValue)));
            Xml.Root!.Add(parent);
        }
    }



    public void AddVideoBaseInfo(BaseNfoItem item)
    {
        AddNode("title", item.Title);
        AddNode("originaltitle", item.OriginalTitle);
        AddNode("sorttitle", item.SortTitle);
        // ImdbId is written under both id and imdbid; NfoParse reads id back into ImdbId.
        AddNode("id", item.ImdbId);
        AddNode("imdbid", item.ImdbId);
        AddNode("tmdbid", item.TmdbId);
        AddNode("doubanid", item.DouBanId);
        AddNode("outline", item.OutLine);
        AddNode("tagline", item.TagLine);
        AddNode("plot", item.Plot);
        AddNode("mpaa", item.Mpaa);
        AddNode("certification", item.Certification);
        AddNode("premiered", item.Premiered);
        AddNode("rating", item.Rating);
        AddNode("runtime", item.RunTime);
        AddNode("year", item.Year);


        AddNodeWith1Child("set", "name", item.SeriesName);
        // Rating is written both flat and nested; NfoParse accepts either one and keeps the later
        // positive value.
        AddNodeWith2Child("ratings", "rating", "value", item.Rating);

        // Each list entry becomes its own sibling tag, in list order, after all the scalar tags.
        foreach (var genre in item.Genres) AddNode("genre", genre);

        foreach (var country in item.Countrys) AddNode("country", country);

        foreach (var language in item.Languages) AddNode("languages", language);

        foreach (var director in item.Directors) AddNode("director", director);

        foreach (var studio in item.Studios) AddNode("studio", studio);

        foreach (var actor in item.Actors) AddNode("actor", actor);

        foreach (var tag in item.Tags) AddNode("tag", tag);

        // Only a MovieNfo gets stream details, and they are written even when empty, because these
        // XElements bypass the whitespace check.
        if (item is MovieNfo nfo)
        {
            var streamdetails = new XElement("streamdetails");
            streamdetails.Add(new XElement("video",
                new XElement("codec", nfo.FileInfo.VideoCodec),
                new XElement("aspect", nfo.FileInfo.VideoAspect),
                new XElement("height", nfo.FileInfo.VideoHeight),
                new XElement("width", nfo.FileInfo.VideoWidth),
                new XElement("framerate", nfo.FileInfo.VideoFrameRate)
            ));
            streamdetails.Add(new XElement("audio",
                new XElement("codec", nfo.FileInfo.AudioCodec),
                new XElement("language", nfo.FileInfo.AudioLanguage),
                new XElement("bitrate", nfo.FileInfo.AudioBitRate),
                new XElement("channels", nfo.FileInfo.AudioChannels),
                new XElement("sampleratehz", nfo.FileInfo.AudioSampleRateHz)

            ));
            streamdetails.Add(new XElement("subtitle",
                new XElement("language", nfo.FileInfo.SubtitleLanguage)
            ));


            // The streamdetails block is wrapped in fileinfo, which matches the .//streamdetails
            // paths that NfoParse queries.
            AddNode(new XElement("fileinfo", streamdetails));
        }
    }


}
