/*
 * Reads and writes a TV show NFO whose root element is "tvshow", in the same way as the movie
 * type: ParseNfo loads through NfoParse and returns false on any failure, while SaveNfo rebuilds
 * and writes the document.
 */
using eVideo.NfoLib.Models.Abstract;
using eVideo.NfoLib.Tools;

namespace eVideo.NfoLib;

public class TvShowNfo : BaseNfoItem
{
    public override string XmlRootName => "tvshow";

    public override bool ParseNfo(string path)
    {
        try
        {
            NfoPath = path;
            var parse = new NfoParse();
            if (!parse.LoadXml(path))
                return false;
            parse.GetVideoBaseInfo(this);
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    public override bool SaveNfo(string path)
    {

        var builder = new NfoBuilder(XmlRootName);

        builder.AddVideoBaseInfo(this);

        builder.Xml.Save(path);

        return true;
    }
}
