/*
 * Season NFO type with root name season; ParseNfo and SaveNfo both throw NotSupportedException for
 * every path.
 */
using eVideo.NfoLib.Models.Abstract;

namespace eVideo.NfoLib;

public class SeasonNfo : BaseNfoItem
{
    public override string XmlRootName => "season";

    public override bool ParseNfo(string path)
    {
        throw new NotSupportedException();
    }

    public override bool SaveNfo(string path)
    {
        throw new NotSupportedException();
    }
}
