/*
 * Episode NFO type with root name episode; both ParseNfo and SaveNfo throw NotSupportedException
 * for any path.
 */
using eVideo.NfoLib.Models.Abstract;

namespace eVideo.NfoLib;

public class EpisodeNfo : BaseNfoItem
{
    public override string XmlRootName => "episode";

    public override bool ParseNfo(string path)
    {
        throw new NotSupportedException();
    }

    public override bool SaveNfo(string path)
    {
        throw new NotSupportedException();
    }
}
